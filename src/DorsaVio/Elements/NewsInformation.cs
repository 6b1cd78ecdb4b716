/*
 * Empty class: it declares no members, so instances hold no data.
 */
namespace DorsaVio.Elements
{
    public class NewsInformation
    {
    }
}
