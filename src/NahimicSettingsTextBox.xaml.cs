/*
 * Shows one Nahimic setting as editable text, with an info line giving its default and, for
 * numbers, its range, and writes edits back through the shared s_NahimicSettings service. On
 * Loaded the control reads the setting's type into SettingsType, which picks the bool, float or
 * int field group that every later read, write, reset and colouring step uses. Changes are
 * committed by the Set button or the Return key, and the Reset button writes the cached default;
 * both paths raise ValueChanged. Notify refreshes the shown value when the setting changes
 * elsewhere. The info line's background shows whether the text matches the stored value and
 * whether that value is the default.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NahimicSettingsIPCLib;

namespace NahimicSettingsWPFControls
{
    [TemplatePart(Name = "PART_NSTextBox", Type = typeof(TextBox))]
    public partial class NahimicSettingsTextBox : NahimicSettingsBaseControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(NahimicSettingsTextBox));
        /// <summary>
        /// Set in the Loaded handler; it selects which of the three field groups below is live.
        /// </summary>
        ENahimicSettingType SettingsType;
        #region Bool
        bool bSettingsValue;
        bool bSettingsDefault;
        #endregion
        #region Float
        float fSettingsValue;
        float fSettingsDefault;
        float fSettingsMinimum;
        float fSettingsMaximum;
        #endregion
        #region Long
        /// <summary>
        /// This group is held as int and parsed with Int32.Parse, so text beyond Int32 range fails
        /// to commit, and the overflow error is shown in a message box.
        /// </summary>
        int lSettingsValue;
        int lSettingsDefault;
        int lSettingsMinimum;
        int lSettingsMaximum;
        #endregion

        public event EventHandler ValueChanged;

        public NahimicSettingsTextBox()
        {
            InitializeComponent();
            // IsBlind starts true and is cleared only after a load that reads the value and traits
            // without error.
            IsBlind = true;
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public override void Notify(ENahimicSetting eSetting)
        {
            // IsBlind is held true while the cached value and the text are refreshed, then
            // cleared. Traits are not re-read, so the min, max and default text stays as it was
            // loaded.
            IsBlind = true;
            GetValueFromNS();
            IsBlind = false;
        }

        private void NahimicSettingsBaseControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Writes are not serialized while the value and traits are read; the finally below
                // turns serializing back on, even when reading fails.
                SubscribeToNSetting();
                s_NahimicSettings.SerializeOnWrite(false);

                ENahimicSettingType type;
                // The type read here stays fixed until the next Loaded; Notify, the buttons and
                // colouring never re-read it.
                s_NahimicSettings.ReadSettingType(NSetting, out type);
                SettingsType = type;

                switch (type)
                {
                    case ENahimicSettingType.NAHIMIC_SETTING_BOOL:
                        s_NahimicSettings.GetBoolSetting(NSetting, out bSettingsValue);
                        PART_NSTextBox.Text = bSettingsValue.ToString();
                        s_NahimicSettings.GetBoolTraits(NSetting, out bSettingsDefault);
                        PART_InfosTextBlock.Text = "Def: " + bSettingsDefault;
                        break;
                    case ENahimicSettingType.NAHIMIC_SETTING_FLOAT:
                        s_NahimicSettings.GetFloatSetting(NSetting, out fSettingsValue);
                        PART_NSTextBox.Text = fSettingsValue.ToString();
                        s_NahimicSettings.GetFloatTraits(NSetting, out fSettingsDefault, out fSettingsMinimum, out fSettingsMaximum);
                        PART_InfosTextBlock.Text = "Min: " + fSettingsMinimum + " | Max: " + fSettingsMaximum + " | Def: " + fSettingsDefault;
                        break;
                    case ENahimicSettingType.NAHIMIC_SETTING_LONG:
                        s_NahimicSettings.GetLongSetting(NSetting, out lSettingsValue);
                        PART_NSTextBox.Text = lSettingsValue.ToString();
                        s_NahimicSettings.GetLongTraits(NSetting, out lSettingsDefault, out lSettingsMinimum, out lSettingsMaximum);
                        PART_InfosTextBlock.Text = "Min: " + lSettingsMinimum + " | Max: " + lSettingsMaximum + " | Def: " + lSettingsDefault;
                        break;
                    default:
                        // Only COMException is caught below, so this exception leaves the handler
                        // after the finally has turned serializing back on, and IsBlind stays
                        // true.
                        throw new System.Exception("Type of Settings not supported");
                }
                IsBlind = false;
                // Colouring needs both SettingsType and the cached value, so it runs last.
                SetTextBlockColor();
            }
            catch (System.Runtime.InteropServices.COMException err)
            {
                // A setting the service rejects leaves the control showing whatever was filled in
                // before the error, with IsBlind still true.
                System.Console.Out.WriteLine("Error ! Not supported settings: " + err.Message);
            }
            finally
            {
                if (s_NahimicSettings != null)
                    s_NahimicSettings.SerializeOnWrite(true);
            }
        }

        private void NahimicSettingsBaseControl_Unloaded(object sender, RoutedEventArgs e)
        {
            UnsubscribeFromNSetting();
            // Dropping every subscriber means handlers attached before an unload are not called
            // after the control is loaded again.
            ValueChanged = null;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each part is replaced only when the template supplies a child with that name and
            // type; otherwise the existing reference is kept.
            TextBox nSTextBox = this.GetTemplateChild("PART_NSTextBox") as TextBox;
            if (nSTextBox != null) PART_NSTextBox = nSTextBox;

            Button setButton = this.GetTemplateChild("PART_SetButton") as Button;
            if (setButton != null) PART_SetButton = setButton;

            Button resetButton = this.GetTemplateChild("PART_ResetButton") as Button;
            if (resetButton != null) PART_ResetButton = resetButton;

            TextBlock infosTextBlock = this.GetTemplateChild("PART_InfosTextBlock") as TextBlock;
            if (infosTextBlock != null) PART_InfosTextBlock = infosTextBlock;
        }

        private void NSTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Recolours on every keystroke, so an uncommitted edit turns red at once.
            SetTextBlockColor();
        }
        private void PART_SetButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SetValueToNS(e);
                SetTextBlockColor();
            }
            catch (Exception err)
            {
                MessageBox.Show("Error: " + err.Message);
            }
        }
        private void PART_ResetButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ResetValueToNS(e);
                SetTextBlockColor();
            }
            catch (Exception err)
            {
                MessageBox.Show("Error: " + err.Message);
            }
        }

        /// <summary>
        /// Each null check is separate. With no service, the text is rewritten from the old cached
        /// value; with no text box, only the cached field is updated.
        /// </summary>
        private void GetValueFromNS()
        {
            switch (SettingsType)
            {
                case ENahimicSettingType.NAHIMIC_SETTING_BOOL:
                    if (s_NahimicSettings != null)
                        s_NahimicSettings.GetBoolSetting(NSetting, out bSettingsValue);
                    if (PART_NSTextBox != null)
                        PART_NSTextBox.Text = bSettingsValue.ToString();
                    break;
                case ENahimicSettingType.NAHIMIC_SETTING_FLOAT:
                    if (s_NahimicSettings != null)
                        s_NahimicSettings.GetFloatSetting(NSetting, out fSettingsValue);
                    if (PART_NSTextBox != null)
                        PART_NSTextBox.Text = fSettingsValue.ToString();
                    break;
                case ENahimicSettingType.NAHIMIC_SETTING_LONG:
                    if (s_NahimicSettings != null)
                        s_NahimicSettings.GetLongSetting(NSetting, out lSettingsValue);
                    if (PART_NSTextBox != null)
                        PART_NSTextBox.Text = lSettingsValue.ToString();
                    break;
            }
        }
        /// <summary>
        /// Parsing happens before any write. Boolean.Parse accepts only true or false, in any case
        /// and with surrounding whitespace, while float.Parse and Int32.Parse use the current
        /// culture. A parse failure throws to the caller's message box and leaves both the cached
        /// value and the service unchanged.
        /// </summary>
        private void SetValueToNS(RoutedEventArgs e)
        {
            switch (SettingsType)
            {
                case ENahimicSettingType.NAHIMIC_SETTING_BOOL:
                    bSettingsValue = Boolean.Parse(PART_NSTextBox.Text);
                    if (s_NahimicSettings != null)
                        s_NahimicSettings.SetBoolSetting(NSetting, bSettingsValue);
                    break;
                case ENahimicSettingType.NAHIMIC_SETTING_FLOAT:
                    fSettingsValue = float.Parse(PART_NSTextBox.Text);
                    if (s_NahimicSettings != null)
                        s_NahimicSettings.SetFloatSetting(NSetting, fSettingsValue);
                    break;
                case ENahimicSettingType.NAHIMIC_SETTING_LONG:
                    lSettingsValue = Int32.Parse(PART_NSTextBox.Text);
                    if (s_NahimicSettings != null)
                        s_NahimicSettings.SetLongSetting(NSetting, lSettingsValue);
                    break;
            }

            // The event passes on the click or key arguments that triggered the commit. It is
            // raised even when SettingsType matched no case and nothing was written.
            if (ValueChanged != null)
                ValueChanged(this, e); // raise event
        }
        /// <summary>
        /// The text is overwritten with the default before the write. After a reset the text
        /// therefore matches the cached value, and since that value equals the default, the
        /// background turns LimeGreen.
        /// </summary>
        private void ResetValueToNS(RoutedEventArgs e)
        {
            switch (SettingsType)
            {
                case ENahimicSettingType.NAHIMIC_SETTING_BOOL:
                    bSettingsValue = bSettingsDefault;
                    PART_NSTextBox.Text = bSettingsValue.ToString();
                    if (s_NahimicSettings != null)
                        s_NahimicSettings.SetBoolSetting(NSetting, bSettingsValue);
                    break;
                case ENahimicSettingType.NAHIMIC_SETTING_FLOAT:
                    fSettingsValue = fSettingsDefault;
                    PART_NSTextBox.Text = fSettingsValue.ToString();
                    if (s_NahimicSettings != null)
                        s_NahimicSettings.SetFloatSetting(NSetting, fSettingsValue);
                    break;
                case ENahimicSettingType.NAHIMIC_SETTING_LONG:
                    lSettingsValue = lSettingsDefault;
                    PART_NSTextBox.Text = lSettingsValue.ToString();
                    if (s_NahimicSettings != null)
                        s_NahimicSettings.SetLongSetting(NSetting, lSettingsValue);
                    break;
            }

            if (ValueChanged != null)
                ValueChanged(this, e); // raise event
        }

        private void PART_NSTextBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                // Marking Return as handled stops the key event routing any further once it has
                // triggered a commit.
                e.Handled = true;
                try
                {
                    SetValueToNS(e);
                    SetTextBlockColor();
                }
                catch (Exception err)
                {
                    MessageBox.Show("Error: " + err.Message);
                }
            }
        }

        /// <summary>
        /// Compares the text with the cached value's ToString output, not with the parsed number.
        /// Red means an uncommitted edit, LimeGreen a committed value equal to the default, and
        /// Green any other committed value. For a float holding 0.5 with default 1, in a culture
        /// using a decimal point, the text "0.5" gives Green, while "0.50" gives Red even though it
        /// parses to the same number.
        /// </summary>
        private void SetTextBlockColor()
        {
            switch (SettingsType)
            {
                case ENahimicSettingType.NAHIMIC_SETTING_BOOL:
                    if(PART_NSTextBox.Text == bSettingsValue.ToString())
                    {
                        if (bSettingsValue == bSettingsDefault)
                            PART_InfosTextBlock.Background = System.Windows.Media.Brushes.LimeGreen;
                        else
                            PART_InfosTextBlock.Background = System.Windows.Media.Brushes.Green;
                    }
                    else
                        PART_InfosTextBlock.Background = System.Windows.Media.Brushes.Red;
                    break;
                case ENahimicSettingType.NAHIMIC_SETTING_FLOAT:
                    if (PART_NSTextBox.Text == fSettingsValue.ToString())
                    {
                        if (fSettingsValue == fSettingsDefault)
                            PART_InfosTextBlock.Background = System.Windows.Media.Brushes.LimeGreen;
                        else
                            PART_InfosTextBlock.Background = System.Windows.Media.Brushes.Green;
                    }
                    else
                        PART_InfosTextBlock.Background = System.Windows.Media.Brushes.Red;
                    break;
                case ENahimicSettingType.NAHIMIC_SETTING_LONG:
                    if (PART_NSTextBox.Text == lSettingsValue.ToString())
                    {
                        if (lSettingsValue == lSettingsDefault)
                            PART_InfosTextBlock.Background = System.Windows.Media.Brushes.LimeGreen;
                        else
                            PART_InfosTextBlock.Background = System.Windows.Media.Brushes.Green;
                    }
                    else
                        PART_InfosTextBlock.Background = System.Windows.Media.Brushes.Red;
                    break;
            }
        }
    }
}
