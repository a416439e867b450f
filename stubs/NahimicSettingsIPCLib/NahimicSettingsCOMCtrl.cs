// Stand-in for the settings service's IPC library: keeps the settings in memory, in one store that
// all instances share, as the service outlives its clients.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace NahimicSettingsIPCLib
{
    public class NahimicSettingsCOMCtrl : INahimicSettingsCOMCtrl
    {
        class Setting
        {
            public readonly ENahimicSettingType Type;
            public readonly double Default, Minimum, Maximum;
            public double Value;

            public Setting(ENahimicSettingType type, double defaultValue, double minimum, double maximum)
            {
                Type = type;
                Default = Value = defaultValue;
                Minimum = minimum;
                Maximum = maximum;
            }
        }

        static readonly string[] s_OutputDevices = { "Speakers", "Headphones", "HDMI Output" };

        // The current source is stereo: channel mask 3.
        static readonly int s_SourceAudioMask = 3;

        static readonly Dictionary<ENahimicSetting, Setting> s_Store = new Dictionary<ENahimicSetting, Setting>
        {
            { ENahimicSetting.ENS_VADAsDefaultDevice, new Setting(ENahimicSettingType.NAHIMIC_SETTING_BOOL, 0, 0, 1) },
            { ENahimicSetting.ENS_VADInputDevice, new Setting(ENahimicSettingType.NAHIMIC_SETTING_LONG, 0, 0, s_OutputDevices.Length - 1) },
            { ENahimicSetting.NS_VUMETERDAEMON_ACTIVATE, new Setting(ENahimicSettingType.NAHIMIC_SETTING_BOOL, 0, 0, 1) },
            { ENahimicSetting.ENS_Gain, new Setting(ENahimicSettingType.NAHIMIC_SETTING_FLOAT, 0, -10, 10) },
            { ENahimicSetting.ENS_GainVUMeter, new Setting(ENahimicSettingType.NAHIMIC_SETTING_FLOAT, 0, 0, 1) },
        };

        static Action<ENahimicSetting> s_SettingChanged;

        public event Action<ENahimicSetting> SettingChanged
        {
            add { lock (s_Store) s_SettingChanged += value; }
            remove { lock (s_Store) s_SettingChanged -= value; }
        }

        static Setting Find(ENahimicSetting eSetting)
        {
            Setting setting;
            if (!s_Store.TryGetValue(eSetting, out setting))
                throw new COMException("Setting " + eSetting + " is not supported");
            return setting;
        }

        static Setting Find(ENahimicSetting eSetting, ENahimicSettingType eType)
        {
            Setting setting = Find(eSetting);
            if (setting.Type != eType)
                throw new COMException("Setting " + eSetting + " is not a " + eType + " setting");
            return setting;
        }

        static double Get(ENahimicSetting eSetting, ENahimicSettingType eType)
        {
            lock (s_Store)
                return Find(eSetting, eType).Value;
        }

        static void Set(ENahimicSetting eSetting, ENahimicSettingType eType, double value)
        {
            Action<ENahimicSetting> handlers = null;
            lock (s_Store)
            {
                Setting setting = Find(eSetting, eType);
                if (setting.Value != value)
                    handlers = s_SettingChanged;
                setting.Value = value;
            }
            // Raised outside the lock: a listener may read the store again.
            if (handlers != null)
                handlers(eSetting);
        }

        public void ReadSettingType(ENahimicSetting eSetting, out ENahimicSettingType eType)
        {
            eType = Find(eSetting).Type;
        }

        public void GetBoolSetting(ENahimicSetting eSetting, out bool bValue)
        {
            bValue = Get(eSetting, ENahimicSettingType.NAHIMIC_SETTING_BOOL) != 0;
        }

        public void SetBoolSetting(ENahimicSetting eSetting, bool bValue)
        {
            Set(eSetting, ENahimicSettingType.NAHIMIC_SETTING_BOOL, bValue ? 1 : 0);
        }

        public void GetBoolTraits(ENahimicSetting eSetting, out bool bDefault)
        {
            bDefault = Find(eSetting, ENahimicSettingType.NAHIMIC_SETTING_BOOL).Default != 0;
        }

        public void GetFloatSetting(ENahimicSetting eSetting, out float fValue)
        {
            fValue = (float)Get(eSetting, ENahimicSettingType.NAHIMIC_SETTING_FLOAT);
        }

        public void SetFloatSetting(ENahimicSetting eSetting, float fValue)
        {
            Set(eSetting, ENahimicSettingType.NAHIMIC_SETTING_FLOAT, fValue);
        }

        public void GetFloatTraits(ENahimicSetting eSetting, out float fDefault, out float fMinimum, out float fMaximum)
        {
            Setting setting = Find(eSetting, ENahimicSettingType.NAHIMIC_SETTING_FLOAT);
            fDefault = (float)setting.Default;
            fMinimum = (float)setting.Minimum;
            fMaximum = (float)setting.Maximum;
        }

        public void GetLongSetting(ENahimicSetting eSetting, out int lValue)
        {
            lValue = (int)Get(eSetting, ENahimicSettingType.NAHIMIC_SETTING_LONG);
        }

        public void SetLongSetting(ENahimicSetting eSetting, int lValue)
        {
            Set(eSetting, ENahimicSettingType.NAHIMIC_SETTING_LONG, lValue);
        }

        public void GetLongTraits(ENahimicSetting eSetting, out int lDefault, out int lMinimum, out int lMaximum)
        {
            Setting setting = Find(eSetting, ENahimicSettingType.NAHIMIC_SETTING_LONG);
            lDefault = (int)setting.Default;
            lMinimum = (int)setting.Minimum;
            lMaximum = (int)setting.Maximum;
        }

        public void GetVADAsDefaultDevice(out bool bValue)
        {
            GetBoolSetting(ENahimicSetting.ENS_VADAsDefaultDevice, out bValue);
        }

        // The settings live in memory only, so there is nothing to write.
        public void SerializeOnWrite(bool bSerialize)
        {
        }

        public void GetVUMeterEnergy(ENahimicSetting eSetting, out float fEnergy)
        {
            GetFloatSetting(eSetting, out fEnergy);
        }

        public void GetSourceAudioMask(out int iMask)
        {
            iMask = s_SourceAudioMask;
        }

        public void GetOutputDeviceCount(out int iCount)
        {
            iCount = s_OutputDevices.Length;
        }

        public void GetOutputDeviceNames(ref BShortStringArray names)
        {
            names.aBString = (string[])s_OutputDevices.Clone();
        }

        public void GetOutputDeviceId(out int iId)
        {
            GetLongSetting(ENahimicSetting.ENS_VADInputDevice, out iId);
        }

        public void CreateShortStringArrayInstance(ref BShortStringArray array)
        {
            array.aBString = new string[0];
        }

        public void DestroyShortStringArrayInstance(ref BShortStringArray array)
        {
            array.aBString = null;
        }

        /// <summary>
        /// Reads a preset document, &lt;nhBriveriaU7Settings&gt;&lt;Settings&gt; holding one
        /// &lt;Setting Name="ENS_Gain" Value="2.5"/&gt; a setting, and applies the values of the
        /// settings listed (an empty list: all of them). Names of no setting are passed over.
        /// </summary>
        public void LoadParameters(string presetPath, ENahimicSetting[] settings)
        {
            foreach (XElement element in XDocument.Load(presetPath).Root.Element("Settings").Elements("Setting"))
            {
                ENahimicSetting eSetting;
                if (!Enum.TryParse((string)element.Attribute("Name"), out eSetting)
                    || (settings.Length > 0 && !settings.Contains(eSetting)))
                    continue;

                ENahimicSettingType eType;
                ReadSettingType(eSetting, out eType);
                string text = (string)element.Attribute("Value");
                double value = eType == ENahimicSettingType.NAHIMIC_SETTING_BOOL
                    ? (bool.Parse(text) ? 1 : 0)
                    : double.Parse(text, CultureInfo.InvariantCulture);
                Set(eSetting, eType, value);
            }
        }
    }
}
