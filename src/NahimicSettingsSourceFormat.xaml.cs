/*
 * Enables one of three grids according to the source audio mask from the settings object. The
 * grids are refreshed on load and on every notification for the subscribed setting.
 */
using NahimicSettingsIPCLib;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NahimicSettingsWPFControls
{
    /// <summary>
    /// Interaction logic for NahimicSettingsSourceFormat.xaml
    /// </summary>
    [TemplatePart(Name = "PART_Grid20", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_Grid71", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_Grid51", Type = typeof(Grid))]
    public partial class NahimicSettingsSourceFormat : NahimicSettingsBaseControl
    {
        public NahimicSettingsSourceFormat() : base()
        {
            InitializeComponent();
        }
        #region notified
        /// <summary>
        /// eSetting is ignored, so every notification re-reads the whole mask. IsBlind is raised
        /// only while the grids are updated.
        /// </summary>
        public override void Notify(ENahimicSetting eSetting)
        {
            // Notify that settings was changed
            IsBlind = true;
            UpdateFormat();
            IsBlind = false;
        }
        #endregion

        #region load/unload handling
        private void NahimicSettingsBaseControl_Loaded(object sender, RoutedEventArgs e)
        {
            SubscribeToNSetting();
            UpdateFormat();
        }

        private void NahimicSettingsBaseControl_Unloaded(object sender, RoutedEventArgs e)
        {
            UnsubscribeFromNSetting();
        }
        #endregion

        private void UpdateFormat()
        {
            // The out argument replaces this starting value. Each grid is enabled only when the
            // mask equals its own value exactly, so at most one grid is enabled, and any other
            // mask disables all three.
            int sourceAudioMask = 3;
            s_NahimicSettings.GetSourceAudioMask(out sourceAudioMask);
            PART_Grid20.IsEnabled = sourceAudioMask == 3;
            PART_Grid51.IsEnabled = sourceAudioMask == 63;
            PART_Grid71.IsEnabled = sourceAudioMask == 1599;
        }

        /// <summary>
        /// Each grid reference is replaced only when the template supplies a Grid with that name;
        /// otherwise the existing reference stays.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Grid subCtrl20 = GetTemplateChild("PART_Grid20") as Grid;
            if (subCtrl20 != null)
            {
                PART_Grid20 = subCtrl20;
            }
            Grid subCtrl51 = GetTemplateChild("PART_Grid51") as Grid;
            if (subCtrl51 != null)
            {
                PART_Grid51 = subCtrl51;
            }
            Grid subCtrl71 = GetTemplateChild("PART_Grid71") as Grid;
            if (subCtrl71 != null)
            {
                PART_Grid71 = subCtrl71;
            }
        }
    }
}
