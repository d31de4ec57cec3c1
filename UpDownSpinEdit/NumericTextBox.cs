/*
 * A TextBox that holds a double kept within Min..Max. Typing marks the text as changed, and the
 * next read of Value parses it, using 0 if parsing fails, then clamps it and rewrites the text.
 * Setting Min or Max re-clamps the current value. Letters and a set of symbols are blocked at key
 * press.
 */
using System;
using System.Windows.Forms;

namespace UpDownSpinEdit
{
    public class NumericTextBox : TextBox
    {
        public double Value
        {
            get
            {
                // The text is parsed only when it changed since the last sync. For example, "abc"
                // makes Convert throw, so the value becomes 0 and is then clamped.
                if (bChange)
                    try
                    {
                        Value = Convert.ToDouble(Text);
                    }
                    catch { Value = 0; };
                bChange = false;
                return dValue;
            }

            set
            {
                // Clamp example: with Min 0 and Max 10, a value of 15 is stored as 10.
                dValue = Math.Min(Math.Max(value, Min), Max);
                base.Text = $"{dValue}";
                // Writing base.Text raises OnTextChanged, which sets the flag, so it must be
                // cleared after the write.
                bChange = false;
            }
        }
        public const double MaxVal = 99999999;
        public double Max
        {
            get { return dMax; }
            // Max stays between Min and MaxVal, so with Min 5, setting Max to 3 gives 5. Value =
            // Value re-clamps the stored number.
            set { dMax = Math.Min(MaxVal, Math.Max(dMin, value)); Value = Value; }
        }
        public double Min
        {
            get { return dMin; }
            set { dMin = Math.Max(-MaxVal, Math.Min(dMax, value)); Value = Value; }
        }

        public override string Text
        {
            get
            {
                return base.Text;
            }
        }
        public NumericTextBox()
        {
            Value = 0;
        }
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            bChange = true;
        }

        private void InitializeComponent()
        {
        }

        private bool bChange = false;
        private double dValue;
        private double dMin = -MaxVal;
        private double dMax = MaxVal;


        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Digits, '-', '.', ',' and other characters not listed still pass, so the text may
            // still fail to parse.
            if (char.IsLetter(e.KeyChar) ||
                e.KeyChar == '~' ||
                e.KeyChar == '!' ||
                e.KeyChar == '@' ||
                e.KeyChar == '#' ||
                e.KeyChar == '$' ||
                e.KeyChar == '%' ||
                e.KeyChar == '^' ||
                e.KeyChar == '&' ||
                e.KeyChar == '(' ||
                e.KeyChar == ')' ||
                e.KeyChar == '_' ||
                e.KeyChar == '+' ||
                e.KeyChar == '?' ||
                e.KeyChar == '/' ||
                e.KeyChar == '|' ||
                e.KeyChar == '\\' ||
                e.KeyChar == ':' ||
                e.KeyChar == ';' ||
                e.KeyChar == '>' ||
                e.KeyChar == '<' ||
                e.KeyChar == '\"' ||
                e.KeyChar == '\'' ||
                e.KeyChar == (char)8470
                ) e.Handled = true;
            base.OnKeyPress(e);
        }

    }
}
