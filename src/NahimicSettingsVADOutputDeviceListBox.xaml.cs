/*
 * Lists the output devices reported by s_NahimicSettings in a list box and writes the chosen
 * device's index to the VAD input device setting. On load it points NSetting at the output device
 * list, subscribes, hooks selection, creates a string array that it reuses for the names and fills
 * the list. Notify refills the list on each change, and the finalizer frees the array. Filling the
 * list also selects the current device, and that selection passes through the same handler that
 * writes the setting.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using NahimicSettingsIPCLib;

namespace NahimicSettingsWPFControls
{
  public class VADOutputDevice
  {
    /// <summary>
    /// The device's position in the names array, assigned by updateFromNahimicSettings and written
    /// back as the setting value.
    /// </summary>
    public int Id { get; private set; }
    public string Name { get; private set; }

    public VADOutputDevice(int id, string name)
    {
      Id = id;
      Name = name;
    }

    /// <summary>
    /// The name is what a ListBox shows for an item that has no template.
    /// </summary>
    public override string ToString()
    {
      return Name;
    }
  }

  public class NahimicSettignsVADOutputDevicesList : List<VADOutputDevice>
  {
  }

  /// <summary>
  /// Interaction logic for NahimicSettingsVADOutputDeviceListBox.xaml
  /// </summary>
  [TemplatePart(Name = "PART_NSVADOutputDeviceListBox", Type = typeof(ListBox))]
  public partial class NahimicSettingsVADOutputDeviceListBox : NahimicSettingsBaseControl
  {
    NahimicSettignsVADOutputDevicesList NSVADOutputDeviceList;
    /// <summary>
    /// Created in Loaded, filled again by each update and freed in the finalizer.
    /// </summary>
    BShortStringArray deviceNamesArray;

    public NahimicSettingsVADOutputDeviceListBox()
    {
      InitializeComponent();
    }

    ~NahimicSettingsVADOutputDeviceListBox()
    {
      try
      {
        // Any exception here is swallowed, including one from a service that was never set,
        // because an exception that escapes a finalizer ends the process.
        s_NahimicSettings.DestroyShortStringArrayInstance(ref deviceNamesArray);
      }
      catch
      {
      }
     }

    private void NSVADOutputDeviceListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      try
      {
        VADOutputDevice oDevice = (VADOutputDevice)PART_NSVADOutputDeviceListBox.SelectedItem;
        // SelectedItem is null when the selection is cleared, for example by Items.Clear during an
        // update, and then nothing is written.
        if (oDevice != null)
        {
          s_NahimicSettings.SetLongSetting(NahimicSettingsIPCLib.ENahimicSetting.ENS_VADInputDevice, oDevice.Id);
        }
      }
      catch (System.Runtime.InteropServices.COMException exception)
      {
        Console.Out.WriteLine("Error ! Not supported settings: " + exception.Message);
      }
    }

    void updateFromNahimicSettings()
    {
      int iCount = 0;
      int deviceId = 0;
      s_NahimicSettings.GetOutputDeviceCount(out iCount);
      s_NahimicSettings.GetOutputDeviceNames(ref deviceNamesArray);
      string[] astrDevices = (string[])deviceNamesArray.aBString;

      PART_NSVADOutputDeviceListBox.Items.Clear();
      // Items are built from the count, not from the array length. A count of 3 gives items with
      // Ids 0, 1 and 2, taken from array entries 0 to 2.
      for (int i = 0; i < iCount; ++i)
      {
        PART_NSVADOutputDeviceListBox.Items.Add(new VADOutputDevice(i, astrDevices[i]));
      }

      s_NahimicSettings.GetOutputDeviceId(out deviceId);
      // Ids equal list positions, so the device id works as an index. This assignment raises
      // SelectionChanged, which writes the id back to ENS_VADInputDevice.
      PART_NSVADOutputDeviceListBox.SelectedIndex = deviceId;
    }

    void NahimicSettingsBaseControl_Loaded(object sender, RoutedEventArgs e)
    {
      try
      {
        // NSetting is set before SubscribeToNSetting, which listens to the setting it holds.
        NSetting = NahimicSettingsIPCLib.ENahimicSetting.ENS_VADOutputDeviceList;
        SubscribeToNSetting();

        PART_NSVADOutputDeviceListBox.SelectionChanged += NSVADOutputDeviceListBox_SelectionChanged;

        // The list is created on every load.
        NSVADOutputDeviceList = new NahimicSettignsVADOutputDevicesList();

        s_NahimicSettings.CreateShortStringArrayInstance(ref deviceNamesArray);

        updateFromNahimicSettings();
      }
      catch (System.Runtime.InteropServices.COMException exception)
      {
        Console.Out.WriteLine("Error ! Not supported settings: " + exception.Message);
      }
    }

    void NahimicSettingsBaseControl_Unloaded(object sender, RoutedEventArgs e)
    {
      UnsubscribeFromNSetting();

      PART_NSVADOutputDeviceListBox.SelectionChanged -= NSVADOutputDeviceListBox_SelectionChanged;
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      ListBox nsObj = GetTemplateChild("PART_NSVADOutputDeviceListBox") as ListBox;
      if (nsObj != null)
          PART_NSVADOutputDeviceListBox = nsObj;
    }

    public override void Notify(NahimicSettingsIPCLib.ENahimicSetting eSetting)
    {
      // Each notice rebuilds the whole list and reselects the current device.
      updateFromNahimicSettings();
    }

  }
}
