using NahimicSettingsIPCLib;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NahimicSettingsWPFControls
{
    /// <summary>
    /// Base of the controls: each is bound to one setting of the settings service, NSetting, and is
    /// told of its changes through Notify.
    /// </summary>
    public abstract class NahimicSettingsBaseControl : UserControl
    {
        public static readonly DependencyProperty NSettingProperty = DependencyProperty.Register("NSetting", typeof(ENahimicSetting), typeof(NahimicSettingsBaseControl));

        /// <summary>
        /// The one connection to the service, shared by all users: the first UseNahimicSettings
        /// makes it and the last ReleaseNahimicSettings drops it.
        /// </summary>
        public static INahimicSettingsCOMCtrl s_NahimicSettings;
        static int s_NahimicSettingsUsers = 0;
        static readonly object s_NahimicSettingsLock = new object();

        // The setting this control listens to, kept when it subscribes, as the service may report
        // from a thread that can't read NSetting.
        ENahimicSetting subscribedSetting;

        public ENahimicSetting NSetting { get => (ENahimicSetting)GetValue(NSettingProperty); set => SetValue(NSettingProperty, value); }

        public virtual bool IsMuted { get; set; }

        public bool IsBlind { get; set; }

        public abstract void Notify(ENahimicSetting eSetting);

        public static void UseNahimicSettings()
        {
            lock (s_NahimicSettingsLock)
            {
                if (s_NahimicSettingsUsers++ == 0)
                    s_NahimicSettings = new NahimicSettingsCOMCtrl();
            }
        }

        public static void ReleaseNahimicSettings()
        {
            lock (s_NahimicSettingsLock)
            {
                if (--s_NahimicSettingsUsers == 0)
                    s_NahimicSettings = null;
            }
        }

        protected void SubscribeToNSetting()
        {
            UseNahimicSettings();
            subscribedSetting = NSetting;
            s_NahimicSettings.SettingChanged += NahimicSettings_SettingChanged;
        }

        protected void UnsubscribeFromNSetting()
        {
            s_NahimicSettings.SettingChanged -= NahimicSettings_SettingChanged;
            ReleaseNahimicSettings();
        }

        void NahimicSettings_SettingChanged(ENahimicSetting eSetting)
        {
            if (eSetting == subscribedSetting)
                Dispatcher.BeginInvoke((Action)(() => Notify(eSetting)));
        }

        /// <summary>
        /// Maps value linearly from fromMin..fromMax onto toMin..toMax: 50 in 0..100 is 0 in -10..10.
        /// </summary>
        protected static double Scale(double value, double fromMin, double fromMax, double toMin, double toMax)
        {
            return toMin + (value - fromMin) * (toMax - toMin) / (fromMax - fromMin);
        }
    }
}
