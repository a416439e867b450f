// Stand-in for the settings service's IPC library: the settings, their types and the string array
// that the controls use.
namespace NahimicSettingsIPCLib
{
    public enum ENahimicSetting
    {
        ENS_VADAsDefaultDevice,
        NS_VAD_AS_DEFAULT_DEVICE = ENS_VADAsDefaultDevice,
        ENS_VADInputDevice,
        ENS_VADOutputDeviceList,
        NS_VUMETERDAEMON_ACTIVATE,
        ENS_Gain,
        ENS_GainVUMeter,
    }

    // None of the types is 0, so a type that was never read matches none of them.
    public enum ENahimicSettingType
    {
        NAHIMIC_SETTING_BOOL = 1,
        NAHIMIC_SETTING_FLOAT,
        NAHIMIC_SETTING_LONG,
    }

    public struct BShortStringArray
    {
        public string[] aBString;
    }
}
