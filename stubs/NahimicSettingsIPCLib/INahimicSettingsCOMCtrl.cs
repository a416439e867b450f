// Stand-in for the settings service's IPC library: the calls the controls make on the service.
using System;

namespace NahimicSettingsIPCLib
{
    public interface INahimicSettingsCOMCtrl
    {
        /// <summary>
        /// Raised with the setting whose value changed, on whatever thread changed it.
        /// </summary>
        event Action<ENahimicSetting> SettingChanged;

        void ReadSettingType(ENahimicSetting eSetting, out ENahimicSettingType eType);

        void GetBoolSetting(ENahimicSetting eSetting, out bool bValue);
        void SetBoolSetting(ENahimicSetting eSetting, bool bValue);
        void GetBoolTraits(ENahimicSetting eSetting, out bool bDefault);

        void GetFloatSetting(ENahimicSetting eSetting, out float fValue);
        void SetFloatSetting(ENahimicSetting eSetting, float fValue);
        void GetFloatTraits(ENahimicSetting eSetting, out float fDefault, out float fMinimum, out float fMaximum);

        void GetLongSetting(ENahimicSetting eSetting, out int lValue);
        void SetLongSetting(ENahimicSetting eSetting, int lValue);
        void GetLongTraits(ENahimicSetting eSetting, out int lDefault, out int lMinimum, out int lMaximum);

        void GetVADAsDefaultDevice(out bool bValue);
        void SerializeOnWrite(bool bSerialize);
        void GetVUMeterEnergy(ENahimicSetting eSetting, out float fEnergy);
        void GetSourceAudioMask(out int iMask);

        void GetOutputDeviceCount(out int iCount);
        void GetOutputDeviceNames(ref BShortStringArray names);
        void GetOutputDeviceId(out int iId);
        void CreateShortStringArrayInstance(ref BShortStringArray array);
        void DestroyShortStringArrayInstance(ref BShortStringArray array);

        void LoadParameters(string presetPath, ENahimicSetting[] settings);
    }
}
