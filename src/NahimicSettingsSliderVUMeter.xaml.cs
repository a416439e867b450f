/*
 * Ties a slider to one Nahimic float setting and draws a live level for a second setting on the
 * same slider. On load it reads both settings' traits, sets up the slider range and joins one
 * static timer that polls meter energy for all loaded instances. The first instance to load starts
 * the timer and activates the meter daemon, and the last to unload stops both. User moves are
 * scaled and written unless IsMuted is set. Notifications animate the slider to the new value with
 * writing muted.
 */
using NahimicSettingsIPCLib;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace NahimicSettingsWPFControls
{
    [TemplatePart(Name = "PART_NSSlider", Type = typeof(Slider))]
    [TemplatePart(Name = "PART_NSVUMeter", Type = typeof(ProgressBar))]
    public partial class NahimicSettingsSliderVUMeter : NahimicSettingsBaseControl
    {
        // A static member as only one vumeter timer is need for all SliderVUMeter instances
        static private DispatcherTimer vumeterTimer = new DispatcherTimer();
        /// <summary>
        /// Counts the loaded instances that share vumeterTimer. Example: two loads give 2; the
        /// first unload drops it to 1 and the timer keeps running; the second reaches 0 and stops
        /// it.
        /// </summary>
        static private int instanceCounter = 0;
        // Whether this instance is in instanceCounter: a load that failed before counting it is
        // not taken off on unload.
        private bool isCounted;

        // Save Settings value and vumeter properties to speed up update process
        private double SettingsMinimum;
        private double SettingsMaximum;
        private double SettingsDefault;
        private double SettingsValue;

        private double VUMeterSettingsMinimum;
        private double VUMeterSettingsMaximum;
        private double VUMeterSettingsDefault;

        /// <summary>
        /// Minimum and Maximum both default to 0.0, which the load handler reads as "use the
        /// setting's own range".
        /// </summary>
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(NahimicSettingsSliderVUMeter), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(NahimicSettingsSliderVUMeter), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(NahimicSettingsSliderVUMeter));
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(NahimicSettingsSliderVUMeter));
        public static readonly DependencyProperty VUMeterNSettingProperty = DependencyProperty.Register("VUMeterNSetting", typeof(ENahimicSetting), typeof(NahimicSettingsSliderVUMeter));

        public event System.EventHandler ValueChanged;

        public NahimicSettingsSliderVUMeter() : base()
        {
            InitializeComponent();
        }

        public double Minimum { get => (double)GetValue(MinProperty); set => SetValue(MinProperty, value); }
        public double Maximum { get => (double)GetValue(MaxProperty); set => SetValue(MaxProperty, value); }
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public Orientation Orientation { get => (Orientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public ENahimicSetting VUMeterNSetting { get => (ENahimicSetting)GetValue(VUMeterNSettingProperty); set => SetValue(VUMeterNSettingProperty, value); }

        /// <summary>
        /// Scale gets the slider's range as source and the setting's range as target. ValueChanged
        /// is raised to subscribers even while writing is muted, as during a notification.
        /// </summary>
        private void NSSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
                if (IsMuted == false)
                {
                    Slider slider = (Slider)sender;
                    double value = Scale(slider.Value, slider.Minimum, slider.Maximum, SettingsMinimum, SettingsMaximum);
                    s_NahimicSettings.SetFloatSetting(NSetting, (float)value);
                }

            //Raise the event to inform user if the value has been changed
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }

        /// <summary>
        /// Runs on every tick for each loaded instance and moves the slider's level marker to the
        /// current energy of VUMeterNSetting; the slider value itself is not touched.
        /// </summary>
        public void UpdateVumeter(object sender, EventArgs e)
        {
            float result = 0;
            s_NahimicSettings.GetVUMeterEnergy(VUMeterNSetting, out result);
            SettingsValue = result;

            //No need for animation, animation is only for the main slider
            PART_NSSlider.Level = result;
        }

        #region notified
        /// <summary>
        /// eSetting is ignored, and the control re-reads its own NSetting.
        /// </summary>
        public override void Notify(ENahimicSetting eSetting)
        {
            //If the modification is received from Nahimic, we are as a "blind" users
            IsBlind = true;

            //When setting the new value, disable the output
            IsMuted = true;

            float result = 0;
            // Scale the value to the slider's Minimum/Maximum
            s_NahimicSettings.GetFloatSetting(NSetting, out result);
            SettingsValue = result;

            double newSliderValue = Scale(SettingsValue, SettingsMinimum, SettingsMaximum, PART_NSSlider.Minimum, PART_NSSlider.Maximum);

            //Sette the new value smoothly

            DoubleAnimation anim = new DoubleAnimation();
            // The animation starts from the value currently shown, so a notification that arrives
            // mid-animation continues from where the slider has got to.
            anim.From = PART_NSSlider.Value;
            anim.To = newSliderValue;
            anim.Duration = new Duration(TimeSpan.FromMilliseconds(80)); // less than 100ms quick but not abrutly
            anim.FillBehavior = FillBehavior.Stop; // once ended, the slider follows the mouse again

            // IsBlind and IsMuted are cleared only here, once the 80 ms animation completes.
            anim.Completed += delegate
            {
                IsBlind = false;
                IsMuted = false;
            };

            PART_NSSlider.BeginAnimation(Slider.ValueProperty, anim);
            // The slider keeps the target when the animation stops; muted, it is not written back.
            PART_NSSlider.Value = newSliderValue;
        }
        #endregion

        private void NahimicSettingsBaseControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                SubscribeToNSetting();

                float result, min, max;

                s_NahimicSettings.GetFloatTraits(NSetting, out result, out min, out max);
                SettingsDefault = result;
                SettingsMinimum = min;
                SettingsMaximum = max;

                s_NahimicSettings.GetFloatSetting(NSetting, out result);


                // Both bounds at 0 means the slider takes the setting's range, even if both were
                // set to 0 on purpose. Setting only one, for example Maximum 10, keeps the pair 0
                // to 10.
                if (Minimum == 0 && Maximum == 0)
                {
                    Minimum = SettingsMinimum;
                    Maximum = SettingsMaximum;
                }

                PART_NSSlider.Minimum = Minimum;
                PART_NSSlider.Maximum = Maximum;


                PART_NSSlider.Orientation = Orientation;
                // Handlers are attached before the initial value is set below, so that assignment
                // raises ValueChanged and, unless muted, writes the scaled value back.
                PART_NSSlider.ValueChanged += NSSlider_ValueChanged;
                PART_NSSlider.PreviewMouseUp += NSSlider_MouseUp;
                PART_NSSlider.PreviewMouseDown += NSSlider_MouseDown;

                PART_NSSlider.Value = Scale(result, SettingsMinimum, SettingsMaximum, PART_NSSlider.Minimum, PART_NSSlider.Maximum);

                //Get hold of the vumeter properties 

                s_NahimicSettings.GetFloatTraits(VUMeterNSetting, out result, out min, out max);
                VUMeterSettingsDefault = result;
                VUMeterSettingsMinimum = min;
                VUMeterSettingsMaximum = max;

                // The level marker uses the meter setting's raw range and starts at its minimum
                // until the first tick.
                PART_NSSlider.MinLevel = min;
                PART_NSSlider.MaxLevel = max;
                PART_NSSlider.Level = min;

                // Start the VU meter Timer, and save the total number of instances of the Control.
                vumeterTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);
                lock (vumeterTimer)
                {
                    // Each instance adds its own handler, so one tick polls every loaded instance.
                    vumeterTimer.Tick += UpdateVumeter;
                    if (instanceCounter == 0)
                    {
                        vumeterTimer.Start();
                        s_NahimicSettings.SetBoolSetting(ENahimicSetting.NS_VUMETERDAEMON_ACTIVATE, true);
                    }
                    instanceCounter++;
                    isCounted = true;
                }
            }
            catch (COMException ex)
            {
                // A COMException skips the remaining steps, so the slider may be left without
                // handlers or outside the meter count.
                Console.Out.WriteLine("Error ! Not supported settings: " + ex.Message);
            }
        }

        #region unload handling
        private void NahimicSettingsBaseControl_Unloaded(object sender, RoutedEventArgs e)
        {
            lock (vumeterTimer)
            {
                // Removing a handler that was never added has no effect.
                vumeterTimer.Tick -= UpdateVumeter;
                if (isCounted && --instanceCounter == 0)
                {
                    vumeterTimer.Stop();
                    s_NahimicSettings.SetBoolSetting(ENahimicSetting.NS_VUMETERDAEMON_ACTIVATE, false);
                }
                isCounted = false;
            }

            // Clearing ValueChanged below drops all outside subscribers, so they must attach again
            // after a reload.
            UnsubscribeFromNSetting();

            PART_NSSlider.ValueChanged -= NSSlider_ValueChanged;
            PART_NSSlider.PreviewMouseUp -= NSSlider_MouseUp;
            PART_NSSlider.PreviewMouseDown -= NSSlider_MouseDown;

            //Delete event subscribers
            ValueChanged = null;
        }
        #endregion unload handling

        #region slider events handlers
        /// <summary>
        /// Preview events tunnel, so IsBlind is raised before the slider itself handles the press.
        /// </summary>
        private void NSSlider_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsBlind = true;
        }

        private void NSSlider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Each release starts a new thread that waits 300 ms and then clears IsBlind on the UI
            // thread, so IsBlind stays raised briefly after the drag ends.
            Thread myThread = new Thread(() =>
            {
                if (this != null)
                {
                    System.Threading.Thread.Sleep(300);
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.DataBind, new Action(delegate
                    {
                        IsBlind = false;
                    }));
                }
            });
            myThread.Start();
        }
        #endregion slider events handlers

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // PART_NSSlider is replaced only when the template supplies a SliderLevel with that
            // name.
            SliderLevel slider = GetTemplateChild("PART_NSSlider") as SliderLevel;
            if (slider != null)
            {
                PART_NSSlider = slider;
            }
        }
    }
}
