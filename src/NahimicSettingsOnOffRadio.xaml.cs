/*
 * Shows one Nahimic boolean setting as a radio button; two instances with the same group name, one
 * marked as the off button, make an on/off pair. On load the control subscribes to the setting,
 * reads it, checks the radio and then attaches its handlers. User clicks write the value back
 * unless IsMuted is set, update State and pass the events on. Notifications re-read the setting
 * and update the check, and unload undoes the subscriptions.
 */
using NahimicSettingsIPCLib;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace NahimicSettingsWPFControls
{
    /// <summary>
    /// Interaction logic for NahimicSettingsOnOffRadio.xaml
    /// </summary>
    [TemplatePart(Name = "PART_NSRadio", Type = typeof(RadioButton))]
    public partial class NahimicSettingsOnOffRadio : NahimicSettingsBaseControl
    {
        /// <summary>
        /// These are registered without metadata, so State and IsOffButton default to false and
        /// GroupName defaults to null.
        /// </summary>
        static public readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(bool), typeof(NahimicSettingsOnOffRadio));
        static public readonly DependencyProperty GroupNameProperty = DependencyProperty.Register("GroupName", typeof(string), typeof(NahimicSettingsOnOffRadio));
        static public readonly DependencyProperty IsOffButtonProperty = DependencyProperty.Register("IsOffButton", typeof(bool), typeof(NahimicSettingsOnOffRadio));

        public NahimicSettingsOnOffRadio() : base()
        {
            InitializeComponent();
        }

        public event EventHandler Checked;

        public event EventHandler Unchecked;

        /// <summary>
        /// State holds the setting value itself, true for on, not whether this radio is checked;
        /// for an off button the two are opposite.
        /// </summary>
        public bool State { get => (bool)GetValue(StateProperty); set => SetValue(StateProperty, value); }

        public bool IsOffButton { get => (bool)GetValue(IsOffButtonProperty); set => SetValue(IsOffButtonProperty, value); }

        public string GroupName { get => (string)GetValue(GroupNameProperty); set => SetValue(GroupNameProperty, value); }

        #region notification implementation
        /// <summary>
        /// eSetting is ignored, and the control re-reads its own NSetting. The
        /// VAD-as-default-device setting has its own getter, and all other settings use
        /// GetBoolSetting.
        /// </summary>
        override public void Notify(ENahimicSetting eSetting)
        {
            // Any exception is swallowed here, leaving the check state as it was.
            try
            {
                if (s_NahimicSettings == null)
                    return;

                bool state = false;

                if (NSetting == ENahimicSetting.NS_VAD_AS_DEFAULT_DEVICE)
                    s_NahimicSettings.GetVADAsDefaultDevice(out state);
                else
                    s_NahimicSettings.GetBoolSetting(NSetting, out state);

                // The radio is checked when state and IsOffButton differ: a true setting checks
                // the on button, and a false setting checks the off button.
                PART_NSRadio.IsChecked = state && !IsOffButton || !state && IsOffButton;
            }
            catch (Exception)
            {

            }
        }
        #endregion

        private void NahimicSettingsBaseControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                SubscribeToNSetting();
                // Serialization of writes is off while the initial value is read; the finally
                // block turns it back on.
                s_NahimicSettings.SerializeOnWrite(false);

                bool state = false;

                if(s_NahimicSettings!=null)
                    s_NahimicSettings.GetBoolSetting(NSetting, out state);

                PART_NSRadio.GroupName = GroupName;
                // The check is set before the Checked and Unchecked handlers are attached, so
                // loading neither writes the value back nor raises this control's events.
                PART_NSRadio.IsChecked = state && !IsOffButton || !state && IsOffButton;

                PART_NSRadio.Checked += NSRadioButton_Checked;
                PART_NSRadio.Unchecked += NSRadioButton_Unchecked;
                // Content given by the user is moved into the radio label and the grid becomes the
                // content again; the check stops this from repeating on a second load.
                if (Content != ContentGrid)
                {
                    PART_NSRadio.Content = Content;
                    Content = ContentGrid;
                }
                State = state;
            }
            catch (COMException ex)
            {
                // A COMException skips every remaining step, so the radio is left without handlers
                // or group name, and the user content is not moved.
                Console.Out.WriteLine("Error ! Not supported settings: " + ex.Message);
            }
            finally
            {
                // Writes are serialized again even when the setting failed to load.
                if (s_NahimicSettings != null)
                    s_NahimicSettings.SerializeOnWrite(true);
            }
        }

        private void NahimicSettingsBaseControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the public events drops every outside subscriber, so they must attach again
            // after a reload.
            UnsubscribeFromNSetting();

            PART_NSRadio.Checked -= NSRadioButton_Checked;
            PART_NSRadio.Unchecked -= NSRadioButton_Unchecked;

            //Delete event subscribers

            Checked = null;
            Unchecked = null;

        }

        private void NSRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // In a pair, clicking the off button checks it and unchecks the on button. Both
                // handlers then write false, so the same value is sent twice.
                State = !IsOffButton;

                // Do NOT send the value when mute button is pressed (because sending is done on the mute button handler)
                if (IsMuted == false)
                {
                    s_NahimicSettings.SetBoolSetting(NSetting, !IsOffButton);
                }

                if(Checked != null)
                {
                    Checked(sender,e);
                }

            }
            catch(COMException ex)
            {
                Console.Out.WriteLine("Error ! Not supported settings: " + ex.Message);
            }
        }

        private void NSRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                State = IsOffButton;

                // Do NOT send the value when mute button is pressed (because sending is done on the mute button handler)
                if (IsMuted == false)
                {
                    s_NahimicSettings.SetBoolSetting(NSetting, IsOffButton);
                }
                if (Unchecked != null)
                {
                    Unchecked(sender, e);
                }
            }
            catch (COMException ex)
            {
                Console.Out.WriteLine("Error ! Not supported settings: " + ex.Message);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // PART_NSRadio is replaced only when the template supplies a RadioButton with that
            // name; otherwise the existing reference stays.
            RadioButton radioButton = GetTemplateChild("PART_NSRadio") as RadioButton;
            if (radioButton != null)
            {
                PART_NSRadio = radioButton;
            }
        }
    }
}
