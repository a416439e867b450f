/*
 * Adds three double dependency properties to a standard Slider and makes WPF look up the control's
 * style by the SliderLevel type, so a template can bind to those values.
 */
using System.Windows;
using System.Windows.Controls;

namespace NahimicSettingsWPFControls
{
    /// <summary>
    /// A slider that shows a level between MinLevel and MaxLevel behind its thumb; its look is the
    /// default style in Themes/Generic.xaml.
    /// </summary>
    public class SliderLevel : Slider
    {
        /// <summary>
        /// No metadata is given, so each of the three starts at 0.0, and no coercion keeps Level
        /// between MinLevel and MaxLevel.
        /// </summary>
        public static readonly DependencyProperty LevelProperty = DependencyProperty.Register("Level", typeof(double), typeof(SliderLevel));
        public static readonly DependencyProperty MinLevelProperty = DependencyProperty.Register("MinLevel", typeof(double), typeof(SliderLevel));
        public static readonly DependencyProperty MaxLevelProperty = DependencyProperty.Register("MaxLevel", typeof(double), typeof(SliderLevel));

        static SliderLevel()
        {
            // Without this override the control would take Slider's default style and ignore its
            // own template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SliderLevel), new FrameworkPropertyMetadata(typeof(SliderLevel)));
        }

        public double Level { get => (double)GetValue(LevelProperty); set => SetValue(LevelProperty, value); }
        public double MinLevel { get => (double)GetValue(MinLevelProperty); set => SetValue(MinLevelProperty, value); }
        public double MaxLevel { get => (double)GetValue(MaxLevelProperty); set => SetValue(MaxLevelProperty, value); }
    }
}
