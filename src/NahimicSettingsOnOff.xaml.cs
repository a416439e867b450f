/*
 * Keeps a checkbox and a boolean setting of s_NahimicSettings in step in both directions. On load
 * it subscribes to the setting, reads it into the checkbox, hooks the checkbox's toggle handlers
 * and moves any given content onto the checkbox; Unloaded undoes the subscription and the hooks. A
 * toggle writes the value back unless IsMuted is set, updates State and raises this control's
 * matching event. Notify re-reads the setting into the checkbox, and that assignment runs the
 * toggle handlers when the value changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace NahimicSettingsWPFControls
{
  /// <summary>
  /// Interaction logic for NahimicSettingsOnOff.xaml
  /// </summary>
  [TemplatePart(Name = "PART_NSCheckbox", Type = typeof(CheckBox))]
  public partial class NahimicSettingsOnOff : NahimicSettingsBaseControl
  {
    /// <summary>
    /// State follows the checkbox: it is set at the end of Loaded and by each toggle, and has no
    /// metadata, so it starts as false.
    /// </summary>
    public static readonly DependencyProperty StateProperty =
        DependencyProperty.Register("State",
        typeof(bool), typeof(NahimicSettingsOnOff));

    public event EventHandler Checked;
    public event EventHandler Unchecked;

    public bool State
    {
      get { return (bool)GetValue(StateProperty); }
      set { SetValue(StateProperty, value); }
    }

    public NahimicSettingsOnOff()
    {
      InitializeComponent();
    }

    public override void Notify(NahimicSettingsIPCLib.ENahimicSetting eSetting)
    {
      bool bValue = false;
      // The VAD-as-default-device setting is read through its own getter, while every other
      // setting here goes through GetBoolSetting.
      if (NSetting == NahimicSettingsIPCLib.ENahimicSetting.ENS_VADAsDefaultDevice)
      {
        s_NahimicSettings.GetVADAsDefaultDevice(out bValue);
      }
      else
      {
        s_NahimicSettings.GetBoolSetting(NSetting, out bValue);
      }
      // Assigning IsChecked raises Checked or Unchecked when the value changes, so the handlers
      // below write it back unless IsMuted is set.
      PART_NSCheckbox.IsChecked = bValue;
    }

    private void NahimicSettingsBaseControl_Loaded(object sender, RoutedEventArgs e)
    {
      try
      {
        SubscribeToNSetting();
        bool bValue = false;
        s_NahimicSettings.GetBoolSetting(NSetting, out bValue);

        // This runs before the handlers are attached below, so loading the value neither writes it
        // back nor raises this control's events.
        PART_NSCheckbox.IsChecked = bValue;

        PART_NSCheckbox.Checked += NSCheckbox_Checked;
        PART_NSCheckbox.Unchecked += NSCheckbox_Unchecked;

        // Content from the user is moved onto the checkbox and replaced by ContentGrid; the check
        // stops a second Loaded from moving ContentGrid into the checkbox.
        if (Content != ContentGrid)
        {
          PART_NSCheckbox.Content = Content;
          Content = ContentGrid;
        }

        State = bValue;
      }
      catch (System.Runtime.InteropServices.COMException exception)
      {
        Console.Out.WriteLine("Error ! Not supported settings: " + exception.Message);
      }
    }

    void NahimicSettingsBaseControl_Unloaded(object sender, RoutedEventArgs e)
    {
      UnsubscribeFromNSetting();

      PART_NSCheckbox.Checked -= NSCheckbox_Checked;
      PART_NSCheckbox.Unchecked -= NSCheckbox_Unchecked;

      // All outside subscribers are dropped, so they must subscribe again if the control is loaded
      // again.
      Checked = null;
      Unchecked = null;
    }

    void NSCheckbox_Checked(object sender, RoutedEventArgs e)
    {
      try
      {
        // IsMuted only stops the write; State and the event still follow the checkbox.
        if (!IsMuted)
        {
          s_NahimicSettings.SetBoolSetting(NSetting, true);
        }
        State = true;

        if (Checked != null)
        {
          Checked(sender, e);
        }
      }
      catch (System.Runtime.InteropServices.COMException exception)
      {
        Console.Out.WriteLine("Error ! Not supported settings: " + exception.Message);
      }
    }

    void NSCheckbox_Unchecked(object sender, RoutedEventArgs e)
    {
      try
      {
        if (!IsMuted)
        {
          s_NahimicSettings.SetBoolSetting(NSetting, false);
        }
        State = false;

        if (Unchecked != null)
        {
          Unchecked(sender, e);
        }
      }
      catch (System.Runtime.InteropServices.COMException exception)
      {
        Console.Out.WriteLine("Error ! Not supported settings: " + exception.Message);
      }
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // A template that supplies a CheckBox named PART_NSCheckbox replaces the field; otherwise
      // the field keeps its current object.
      CheckBox nsObj = GetTemplateChild("PART_NSCheckbox") as CheckBox;
      if (nsObj != null)
          PART_NSCheckbox = nsObj;
    }

  }

}
