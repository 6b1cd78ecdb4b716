namespace DorsaVio.Functions
{
    // Tag-Typ: so markierte Controls behalten ihre Darstellung (SkinManager)
    public class ColumnSettings
    {
    }
}
