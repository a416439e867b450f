/*
 * Keeps a slider and a float setting in step, and converts between the slider's range and the
 * setting's range with Scale. Loaded reads the setting's traits and value, falls back to the
 * setting's range when Minimum and Maximum are both 0, and then hooks the value and mouse
 * handlers. A user move writes the converted value unless IsMuted is set. Mouse down and mouse up
 * turn write serialization off and back on around a drag. Service notices go through Notify, which
 * restarts a 300 ms timer. The timer callback runs off the UI thread, so DelayedNotify posts the
 * read and the animation to the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Threading;

namespace NahimicSettingsWPFControls
{
  /// <summary>
  /// Interaction logic for NahimicSettingsSlider.xaml
  /// </summary>
  [TemplatePart(Name = "PART_NSSlider", Type = typeof(Slider))]
  public partial class NahimicSettingsSlider : NahimicSettingsBaseControl
  {
    public static readonly DependencyProperty MinProperty =
        DependencyProperty.Register("Minimum",
        typeof(double), typeof(NahimicSettingsSlider),
        new UIPropertyMetadata(0.0));

    public static readonly DependencyProperty MaxProperty =
        DependencyProperty.Register("Maximum",
        typeof(double), typeof(NahimicSettingsSlider),
        new UIPropertyMetadata(0.0));

    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register("Value",
        typeof(double), typeof(NahimicSettingsSlider));

    public static readonly DependencyProperty OrientationProperty =
        DependencyProperty.Register("Orientation",
        typeof(Orientation), typeof(NahimicSettingsSlider));

    public static readonly DependencyProperty ValueStepProperty =
        DependencyProperty.Register("ValueStep",
        typeof(double), typeof(NahimicSettingsSlider),
        new UIPropertyMetadata(0.0));

    /// <summary>
    /// The setting's own range, its default and its last value read; Scale maps between this range
    /// and the slider's Minimum and Maximum.
    /// </summary>
    double SettingsMinimum;
    double SettingsMaximum;
    double SettingsDefault;
    double SettingsValue;
    /// <summary>
    /// _bMuteValue backs IsMuted. While _bLockMuteValue is set, assignments to IsMuted go to
    /// _bMuteValueToSet and take effect at unlock.
    /// </summary>
    bool _bMuteValue;
    bool _bLockMuteValue;
    bool _bMuteValueToSet;
    /// <summary>
    /// Debounce timer for Notify, created lazily; it is created, restarted and disposed only under
    /// lock(this).
    /// </summary>
    Timer _valueChangeTimer;

    public override bool IsMuted
    {
      get
      {
        return _bMuteValue;
      }
      set
      {
        // While an animation runs, an outside change is held back so it cannot unmute in
        // mid-animation, and it is applied by UnlockMuteValue.
        if (_bLockMuteValue)
        {
          _bMuteValueToSet = value;
        }
        else
        {
          _bMuteValue = value;
        }
      }
    }

    void LockMuteValue()
    {
      // The pending value starts as the current one, so unlocking without a change leaves the mute
      // state as it was; a lock taken again keeps the first one's.
      if (!_bLockMuteValue)
      {
        _bMuteValueToSet = _bMuteValue;
      }
      _bLockMuteValue = true;
      // Muted while locked, so the animated values are not written back to the service.
      _bMuteValue = true;
    }

    void UnlockMuteValue()
    {
      if (!_bLockMuteValue)
      {
        // Unlocking without a lock does nothing, so an IsMuted value set meanwhile is not
        // overwritten.
        return;
      }
      _bLockMuteValue = false;
      _bMuteValue = _bMuteValueToSet;
    }

    public event EventHandler ValueChanged;

    public NahimicSettingsSlider()
    {
      InitializeComponent();

      // IsBlind stays true until Loaded succeeds, and again from each delayed read until its
      // animation completes.
      IsBlind = true;
    }

    public double Minimum
    {
      get { return (double)GetValue(MinProperty); }
      set { SetValue(MinProperty, value); }
    }

    public double Maximum
    {
      get { return (double)GetValue(MaxProperty); }
      set { SetValue(MaxProperty, value); }
    }

    public double Value
    {
      get { return (double)GetValue(ValueProperty); }
      set { SetValue(ValueProperty, value); }
    }

    public Orientation Orientation
    {
      get { return (Orientation)GetValue(OrientationProperty); }
      set { SetValue(OrientationProperty, value); }
    }

    public double ValueStep
    {
      get { return (double)GetValue(ValueStepProperty); }
      set { SetValue(ValueStepProperty, value); }
    }

    private void NSSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
      try
      {
        Slider currentSlider = (Slider)sender;
        // Scale takes the slider value with the slider range and then the setting range;
        // DelayedNotify calls it with the ranges swapped to go the other way.
        double dValue
            = Scale(currentSlider.Value, currentSlider.Minimum, currentSlider.Maximum, SettingsMinimum, SettingsMaximum);

        if (!IsMuted)
        {
          s_NahimicSettings.SetFloatSetting(NSetting, (float)dValue);
        }

        if (ValueChanged != null)
        {
          // Raised with this control as sender, and also while muted. Because Loaded attaches this
          // handler before it sets the first value, that assignment comes through here too when it
          // changes the value.
          ValueChanged(this, e);
        }
      }
      catch (System.Runtime.InteropServices.COMException exception)
      {
        Console.Out.WriteLine("Error ! Not supported settings: " + exception.Message);
      }
    }


    public override void Notify(NahimicSettingsIPCLib.ENahimicSetting eSetting)
    {
      lock (this)
      {
        if (_valueChangeTimer == null)
        {
          // The first notice creates a one-shot timer (the Infinite period means no repeat); later
          // notices push its due time back. A burst of notices therefore ends in one read, 300 ms
          // after the last.
          _valueChangeTimer = new Timer(DelayedNotify, null, 300, Timeout.Infinite);
        }
        else
        {
          _valueChangeTimer.Change(300, Timeout.Infinite);
        }
      }
    }

    private void DelayedNotify(object state)
    {
      Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
      {
        IsBlind = true;
        float fValue = 0;
        if (s_NahimicSettings != null)
        {
          s_NahimicSettings.GetFloatSetting(NSetting, out fValue);
        }
        SettingsValue = fValue;
        if (PART_NSSlider != null)
        {
          LockMuteValue();
          double dSliderValue
            = Scale(SettingsValue, SettingsMinimum, SettingsMaximum, PART_NSSlider.Minimum, PART_NSSlider.Maximum);

          DoubleAnimation animation = new DoubleAnimation();
          animation.From = PART_NSSlider.Value;
          animation.To = dSliderValue;
          animation.Duration = new Duration(TimeSpan.FromMilliseconds(70));
          // Stop drops the animated value when it ends. Completed then clears IsBlind and restores
          // the held mute state.
          animation.FillBehavior = FillBehavior.Stop;
          animation.Completed += this.SetValueAnimation_Completed;
          PART_NSSlider.BeginAnimation(Slider.ValueProperty, animation);
          // The animation overrides the displayed value only while it runs; the local value is
          // also set, so ValueChanged fires and the slider keeps the target and follows the mouse
          // afterwards.
          PART_NSSlider.Value = dSliderValue;
        }
      }));
    }

    void SetValueAnimation_Completed(object sender, EventArgs e)
    {
      IsBlind = false;
      UnlockMuteValue();
    }

    void NahimicSettingsBaseControl_Loaded(object sender, RoutedEventArgs e)
    {
      try
      {
        // ValueStep is 0 by default, which leaves the slider continuous; a positive step snaps it
        // to ticks of that size.
        if (ValueStep > 0)
        {
          PART_NSSlider.IsSnapToTickEnabled = true;
          PART_NSSlider.TickFrequency = ValueStep;
        }
        SubscribeToNSetting();
        // Writes are not serialized during setup; the finally below turns them back on, even
        // after a COM failure.
        s_NahimicSettings.SerializeOnWrite(false);
        float fDefaultValue, fMin, fMax;
        s_NahimicSettings.GetFloatTraits(NSetting, out fDefaultValue, out fMin, out fMax);
        SettingsDefault = fDefaultValue;
        SettingsMinimum = fMin;
        SettingsMaximum = fMax;
        float fValue;
        s_NahimicSettings.GetFloatSetting(NSetting, out fValue);

        // The slider uses the setting's range only when both bounds were left at their default of
        // 0. With bounds such as 0 and 100 set in XAML, the slider keeps them and Scale maps
        // between the two ranges.
        if (Minimum == Maximum && Minimum == 0)
        {
          Minimum = SettingsMinimum;
          Maximum = SettingsMaximum;
        }

        PART_NSSlider.Minimum = Minimum;
        PART_NSSlider.Maximum = Maximum;
        // Interval is the repeat delay in milliseconds for held clicks on the slider track.
        PART_NSSlider.Interval = 50;
        PART_NSSlider.Orientation = Orientation;

        PART_NSSlider.ValueChanged += NSSlider_ValueChanged;
        PART_NSSlider.PreviewMouseUp += NSSlider_MouseUp;
        PART_NSSlider.PreviewMouseDown += NSSlider_MouseDown;

        PART_NSSlider.Value = Scale(fValue, SettingsMinimum, SettingsMaximum, PART_NSSlider.Minimum, PART_NSSlider.Maximum);

        // IsBlind is cleared only when every step succeeded; after a COMException it stays true.
        IsBlind = false;
      }
      catch (System.Runtime.InteropServices.COMException exception)
      {
        Console.Out.WriteLine("Error ! Not supported settings: " + exception.Message);
      }
      finally
      {
        // The null check covers a service that is missing when the failure occurs.
        if (s_NahimicSettings != null)
        {
          s_NahimicSettings.SerializeOnWrite(true);
        }
      }
    }

    void NahimicSettingsBaseControl_Unloaded(object sender, RoutedEventArgs e)
    {
      lock (this)
      {
        if (_valueChangeTimer != null)
        {
          // The timer is made due at once before it is disposed, so a pending read can still run.
          // The field is cleared so that a later Notify starts a new timer.
          _valueChangeTimer.Change(0, Timeout.Infinite);
          _valueChangeTimer.Dispose();
          _valueChangeTimer = null;
        }
      }
      UnsubscribeFromNSetting();

      PART_NSSlider.ValueChanged -= NSSlider_ValueChanged;
      PART_NSSlider.PreviewMouseUp -= NSSlider_MouseUp;
      PART_NSSlider.PreviewMouseDown -= NSSlider_MouseDown;

      // All outside subscribers are dropped, so they must subscribe again after a reload.
      ValueChanged = null;
    }

    /// <summary>
    /// Paired with NSSlider_MouseUp: writes made while the button is held happen with serialization
    /// off, and release turns it back on. The Preview events run before the slider handles the
    /// mouse.
    /// </summary>
    private void NSSlider_MouseDown(object sender, MouseButtonEventArgs e)
    {
      if (s_NahimicSettings != null)
      {
        s_NahimicSettings.SerializeOnWrite(false);
      }
    }

    private void NSSlider_MouseUp(object sender, MouseButtonEventArgs e)
    {
      if (s_NahimicSettings != null)
      {
        s_NahimicSettings.SerializeOnWrite(true);
      }
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      Slider nsObj = GetTemplateChild("PART_NSSlider") as Slider;
      if (nsObj != null)
          PART_NSSlider = nsObj;
    }
  }
}
