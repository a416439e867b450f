/*
 * Holds the settings that a preset load is limited to, with each entry wrapping one
 * ENahimicSetting.
 */
using System;
using System.Collections.Generic;
using NahimicSettingsIPCLib;

namespace NahimicSettingsWPFControls
{
    public class NSPresetSupportList : List<NSPresetSupportEntry>
    {
        public NSPresetSupportList() : base() { }
    }

    public class NSPresetSupportEntry
    {
        public ENahimicSetting NSetting { get; set; }

        /// <summary>
        /// Equality and hashing use only NSetting, so Contains, Remove and hash sets treat two
        /// entries holding the same setting as one.
        /// </summary>
        public override bool Equals(object obj)
        {
            NSPresetSupportEntry other = obj as NSPresetSupportEntry;
            return other != null && other.NSetting.Equals(this.NSetting);
        }

        public override int GetHashCode()
        {
            return this.NSetting.GetHashCode();
        }
    }
}
