/*
 * Resets a list of Nahimic float settings to their defaults when the button is clicked. Each
 * NSResetSettingEntry names one setting. The click handler acquires the shared settings object,
 * reads each setting's default from its float traits, writes that default back and then releases
 * the object.
 */
using NahimicSettingsIPCLib;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace NahimicSettingsWPFControls
{
    public class NahimicSettingsResetButton : Button
    {
        public static readonly DependencyProperty NSResetSettingListProperty;
        public NSResetSettingList ResetSettingList
        {
            get { return (NSResetSettingList)GetValue(NSResetSettingListProperty); }
            set { SetValue(NSResetSettingListProperty, value); }
        }
        static NahimicSettingsResetButton()
        {
            NSResetSettingListProperty = DependencyProperty.Register
                ("ResetSettingList", typeof(NSResetSettingList), typeof(NahimicSettingsResetButton));

            // The button looks up the theme style keyed by its own type instead of the plain
            // Button style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NahimicSettingsResetButton),
                new FrameworkPropertyMetadata(typeof(NahimicSettingsResetButton)));
        }

        public NahimicSettingsResetButton() : base()
        {
            Click += ResetButtonClick;
        }

        /// <summary>
        /// Reset the settings when the button is clicked
        /// </summary>
        private void ResetButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The shared settings object is acquired for the duration of the reset and
                // released afterwards, even after a failure.
                NahimicSettingsBaseControl.UseNahimicSettings();


                // Entries are reset in list order. A COMException stops the loop, so earlier
                // entries keep their reset value and later ones stay unchanged. A null list throws
                // a NullReferenceException, which this catch does not handle, though the finally
                // block still runs.
                foreach (NSResetSettingEntry entry in ResetSettingList)
                {
                    float defaultValue, minValue, maxValue;
                    maxValue = 0;	// just here to avoid warning about uninitialized local variable
                    NahimicSettingsBaseControl.s_NahimicSettings.GetFloatTraits(entry.NSetting, out defaultValue, out minValue, out maxValue);
                    NahimicSettingsBaseControl.s_NahimicSettings.SetFloatSetting(entry.NSetting, defaultValue);
                }
            }
            catch (COMException ex)
            {
                Console.Out.WriteLine("Error ! Not supported settings: " + ex.Message);
            }
            finally
            {
                NahimicSettingsBaseControl.ReleaseNahimicSettings();
            }
        }

    }

    /// <summary>
    /// A non-generic list type that markup can create and fill with entries.
    /// </summary>
    public class NSResetSettingList : System.Collections.Generic.List<NSResetSettingEntry>
    {
        public NSResetSettingList() : base()
        {

        }
    }


    public class NSResetSettingEntry
    {
        public ENahimicSetting NSetting
        {
            get;
            set;
        }

        /// <summary>
        /// Entries with the same NSetting are equal. The list still keeps duplicates, and each
        /// duplicate is simply reset again.
        /// </summary>
        public override bool Equals(object obj)
        {
            NSResetSettingEntry other = obj as NSResetSettingEntry;
            return other != null && other.NSetting.Equals(NSetting);
        }

        public override int GetHashCode()
        {
            return NSetting.GetHashCode();
        }
    }
}
