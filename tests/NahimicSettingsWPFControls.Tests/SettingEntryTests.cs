/*
 * Checks that NSResetSettingEntry and NSPresetSupportEntry count as equal when they carry the same
 * NSetting, with matching hash codes, so that list lookups find them. Null and an entry of the
 * other class with the same setting are not equal.
 */
using NahimicSettingsIPCLib;
using NahimicSettingsWPFControls;
using Xunit;

public class SettingEntryTests
{
    [Fact]
    public void ResetEntriesAreEqualBySettingAlone()
    {
        NSResetSettingList list = new NSResetSettingList();
        list.Add(new NSResetSettingEntry { NSetting = ENahimicSetting.ENS_Gain });
        NSResetSettingEntry same = new NSResetSettingEntry { NSetting = ENahimicSetting.ENS_Gain };

        // Assert.Contains and DoesNotContain compare with the default equality comparer, so these
        // checks test the entries' Equals rather than reference identity.
        Assert.Contains(same, list);
        Assert.Equal(list[0].GetHashCode(), same.GetHashCode());
        Assert.DoesNotContain(new NSResetSettingEntry { NSetting = ENahimicSetting.ENS_GainVUMeter }, list);
        Assert.False(same.Equals(null));
        // The setting is the same here and only the class differs, so equality depends on the
        // entry's type as well.
        Assert.False(same.Equals(new NSPresetSupportEntry { NSetting = ENahimicSetting.ENS_Gain }));
    }

    [Fact]
    public void PresetSupportEntriesAreEqualBySettingAlone()
    {
        NSPresetSupportList list = new NSPresetSupportList();
        list.Add(new NSPresetSupportEntry { NSetting = ENahimicSetting.ENS_Gain });
        NSPresetSupportEntry same = new NSPresetSupportEntry { NSetting = ENahimicSetting.ENS_Gain };

        Assert.Contains(same, list);
        Assert.Equal(list[0].GetHashCode(), same.GetHashCode());
        Assert.DoesNotContain(new NSPresetSupportEntry { NSetting = ENahimicSetting.ENS_GainVUMeter }, list);
        Assert.False(same.Equals(null));
        Assert.False(same.Equals(new NSResetSettingEntry { NSetting = ENahimicSetting.ENS_Gain }));
    }
}
