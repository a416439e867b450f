/*
 * Loads a preset file into the settings service, limited to the settings named in the support
 * list; a null list is passed as an empty array.
 */
using System;
using NahimicSettingsIPCLib;

namespace NahimicSettingsWPFControls
{
    public class NahimicSettingsUserPresetLoader
    {
        public static void LoadPreset(string presetAbsolutePath, NSPresetSupportList supportSettings)
        {
            // Convert NSPresetSupportList to ENahimicSetting[]
            int count = 0;
            if (supportSettings != null)
                count = supportSettings.Count;

            ENahimicSetting[] supportSettingsArray = new ENahimicSetting[count];
            for (int i = 0; i < count; i++)
            {
                // Only each entry's NSetting is copied, and entries that repeat a setting stay as
                // repeated array items.
                supportSettingsArray[i] = supportSettings[i].NSetting;
            }

            // The service connection is held only for this load, and released even when
            // LoadParameters throws.
            NahimicSettingsBaseControl.UseNahimicSettings();

            try
            {
                // If no service instance is available after UseNahimicSettings, the load is
                // skipped and no error is raised.
                if (NahimicSettingsBaseControl.s_NahimicSettings != null)
                    NahimicSettingsBaseControl.s_NahimicSettings.LoadParameters(presetAbsolutePath, supportSettingsArray);
            }
            finally
            {
                NahimicSettingsBaseControl.ReleaseNahimicSettings();
            }
        }
    }
}
