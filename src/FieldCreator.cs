/*
 * Builds a two-column input form at run time on a given Form. Each row has a label on the left and
 * a text box or drop-down on the right, and rows stack downward by a fixed step. AddField places
 * both controls at the current vertical position, advances it, and tracks the widest label and the
 * widest value control. Complete must follow the last AddField: it moves every value control just
 * right of the widest label, adds OK and Cancel buttons, and sizes the form. Entered values are
 * read back by field name.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Intermec.Application.SmartSystems.SendXMLMessageTool
{
    public class FieldCreator
    {
        /// <summary>
        /// Row step: each AddField moves the next row down by 40 pixels, so rows start at 10, 50,
        /// 90 and so on.
        /// </summary>
        private int m_iVSpacing = 40;
        private int m_iHSpacing = 10;
        private int m_iVerticalPosition = 10;
        /// <summary>
        /// Replaced in the constructor by the system's vertical scroll bar width; it is added to
        /// drop-down widths when sizing the form.
        /// </summary>
        private int m_iVertSBW = 10;
        private Form m_Parent;
        /// <summary>
        /// Labels and value controls keyed by field name. A repeated name replaces the earlier
        /// dictionary entry, but both controls stay on the form.
        /// </summary>
        Dictionary<string, Control> m_names = new Dictionary<string, Control>();
        Dictionary<string, Control> m_values = new Dictionary<string, Control>();
        private int m_MaxLabelWidth;
        private int m_MaxValueWidth;
        /// <summary>
        /// Tab order counter shared by the value controls and the two buttons; labels always get
        /// tab index 0.
        /// </summary>
        private int m_TabIndex;

        public int VerticalPosition
        {
            get
            {
                return m_iVerticalPosition;
            }
        }
	
        public FieldCreator(Form dialog)
        {
            m_Parent = dialog;

            m_iVertSBW = SystemInformation.VerticalScrollBarWidth;
        }

        public void CreateLabel(string name)
        {
            Label label = new Label();

            label.Location = new System.Drawing.Point(m_iHSpacing, m_iVerticalPosition);
            // Names embed the row's vertical position, so a label and its value control on one row
            // share a suffix.
            label.Name = "label" + m_iVerticalPosition;
            label.TabIndex = 0;
            label.Text = name;
            label.Visible = true;

            m_Parent.Controls.Add(label);

            // Keeps the widest label so far; Complete uses it as the left edge of the value
            // column.
            m_MaxLabelWidth = (m_MaxLabelWidth >= label.Width) ? m_MaxLabelWidth : label.Width; 

            m_names[name] = label;
        }

        public void CreateTextBox(string name, string defaultValue)
        {
            TextBox textBox = new TextBox();
            // The x position 176 is provisional; Complete moves every value control to the widest
            // label width plus spacing.
            textBox.Location = new System.Drawing.Point(176, m_iVerticalPosition);
            textBox.Name = "textBox" + m_iVerticalPosition;
            textBox.Size = new System.Drawing.Size(128, 20);
            // Pre-increment gives the first value control tab index 1, and later controls follow
            // in creation order.
            textBox.TabIndex = ++m_TabIndex;
            textBox.Text = defaultValue;
            textBox.Visible = true;

            m_values[name] = textBox;

            m_Parent.Controls.Add(textBox);

            m_MaxValueWidth = (m_MaxValueWidth >= textBox.Width) ? m_MaxValueWidth : textBox.Width;
        }

        public void CreateListBox(string name, string [] Values)
        {
            ComboBox comboBox = new ComboBox();
            comboBox.Location = new System.Drawing.Point(176, m_iVerticalPosition);
            comboBox.Name = "comboBox" + m_iVerticalPosition;
            comboBox.Size = new System.Drawing.Size(128, 20);
            comboBox.TabIndex = ++m_TabIndex;
 
            foreach( string Value in Values)
            {
                comboBox.Items.Add(Value);
            }
            comboBox.Visible = true;
            // Selects the first entry, so Values must hold at least one item, or setting index 0
            // throws.
            comboBox.SelectedIndex = 0;
            comboBox.AllowDrop = true;

            m_values[name] = comboBox;

            m_Parent.Controls.Add(comboBox);

            // The box counts with its scroll bar width: a 128-wide box and a 17-wide bar give 145,
            // whether a 128-wide text box came before it or not.
            m_MaxValueWidth = (m_MaxValueWidth >= comboBox.Width+m_iVertSBW) ? m_MaxValueWidth : comboBox.Width+m_iVertSBW;
        }


        public void IncrementVerticalPosition()
        {
            m_iVerticalPosition += m_iVSpacing;
        }

        public string GetFieldStringValue(string name)
        {
            // Throws KeyNotFoundException for a name with no value control; the caller relies on
            // this to skip prompts that got no row.
            return m_values[name].Text;
        }

        /// <summary>
        /// One row: a label, a text box holding value as its starting text, then the next row
        /// position.
        /// </summary>
        public void AddField(string name, string value)
        {
            CreateLabel(name);
            CreateTextBox(name, value);
            IncrementVerticalPosition();
        }

        public void AddField(string name, string[] values)
        {
            CreateLabel(name);
            CreateListBox(name, values);
            IncrementVerticalPosition();
        }

        public void Complete()
        {
            // move the values over
            foreach (KeyValuePair<string, Control> values in m_values)
            {
                Control value = values.Value;
                // Example: a widest label of 100 and spacing of 10 put every value control at x
                // 110, on its own row.
                value.Location = new System.Drawing.Point(m_MaxLabelWidth + m_iHSpacing, value.Location.Y);
            }

            // add the OK button
            Button ok = new Button();
            ok.Text = "OK";
            ok.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
            ok.TabIndex = ++m_TabIndex; 
            ok.DialogResult = System.Windows.Forms.DialogResult.OK;

            m_Parent.Controls.Add(ok);
            m_Parent.AcceptButton = ok;

            // add the Cancel button
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            cancel.TabIndex = ++m_TabIndex;
            cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            m_Parent.CancelButton = cancel;

            m_Parent.Controls.Add(cancel);

            // The extra step reserves a row below the last field for the buttons.
            IncrementVerticalPosition();

            // Width is the widest label plus the widest value control plus spacing. Example: three
            // fields end at 130, the extra step gives 170, and a 23-pixel button makes the height
            // 203.
            m_Parent.SetBounds(m_Parent.Left, m_Parent.Top, m_MaxLabelWidth + m_MaxValueWidth + m_iHSpacing, m_iVerticalPosition + ok.Height+10);

            // position the buttons
            ok.Location = new System.Drawing.Point(m_iHSpacing, m_iVerticalPosition - (ok.Height+10));
            // Both buttons sit one button height plus 10 above the advanced position; Cancel's
            // right edge is placed at the column width minus spacing.
            cancel.Location = new System.Drawing.Point(m_MaxLabelWidth + m_MaxValueWidth - (cancel.Size.Width + m_iHSpacing), m_iVerticalPosition - (ok.Height+10));

        }
    }
}
