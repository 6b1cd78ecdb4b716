// Stand-in for the ag.WPF.ColorPicker control, which no registry here serves. Only what DorsaVio's
// colordialog.xaml(.cs) uses: SelectedColor and SelectedColorChanged. It hands the work on to plain
// WPF: four channel sliders (A, R, G, B) built in code and a preview field.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ag.WPF.ColorPicker
{
    public class ColorPicker : UserControl
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(nameof(SelectedColor), typeof(Color), typeof(ColorPicker),
            new PropertyMetadata(default(Color), (d, e) => ((ColorPicker)d)._onSelectedColorChanged((Color)e.OldValue, (Color)e.NewValue)));

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(nameof(SelectedColorChanged), RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorPicker));

        private readonly Slider[] _sliders = new Slider[4];
        private readonly Border _preview = new Border { Height = 40, Margin = new Thickness(0, 4, 0, 4), BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1) };
        private bool _updating;

        public Color SelectedColor
        {
            get => (Color)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged
        {
            add => AddHandler(SelectedColorChangedEvent, value);
            remove => RemoveHandler(SelectedColorChangedEvent, value);
        }

        public ColorPicker()
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.Children.Add(_preview);
            Grid.SetColumnSpan(_preview, 2);
            string[] channels = { "A", "R", "G", "B" };
            for (int i = 0; i < 4; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                TextBlock label = new TextBlock { Text = channels[i], Margin = new Thickness(0, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center };
                _sliders[i] = new Slider { Minimum = 0, Maximum = 255, IsSnapToTickEnabled = true, TickFrequency = 1, Margin = new Thickness(0, 2, 0, 2) };
                _sliders[i].ValueChanged += (s, e) =>
                {
                    if (!_updating) SelectedColor = Color.FromArgb((byte)_sliders[0].Value, (byte)_sliders[1].Value, (byte)_sliders[2].Value, (byte)_sliders[3].Value);
                };
                Grid.SetRow(label, i + 1);
                Grid.SetRow(_sliders[i], i + 1);
                Grid.SetColumn(_sliders[i], 1);
                grid.Children.Add(label);
                grid.Children.Add(_sliders[i]);
            }
            Content = grid;
            _onSelectedColorChanged(SelectedColor, SelectedColor);
        }

        private void _onSelectedColorChanged(Color oldColor, Color newColor)
        {
            _updating = true;
            _sliders[0].Value = newColor.A; _sliders[1].Value = newColor.R; _sliders[2].Value = newColor.G; _sliders[3].Value = newColor.B;
            _updating = false;
            _preview.Background = new SolidColorBrush(newColor);
            if (oldColor != newColor) RaiseEvent(new RoutedPropertyChangedEventArgs<Color>(oldColor, newColor, SelectedColorChangedEvent));
        }
    }
}
