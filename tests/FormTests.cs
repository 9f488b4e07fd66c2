/*
 * Builds real Windows Forms controls without showing them, to check how FieldCreator lays out
 * label and value rows on a Form, sizes the dialog and its buttons when completed, and reads
 * values back. It also checks SendXMLMessageTool's IsAlpha and IsAlphaNumeric.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

namespace Intermec.Application.SmartSystems.SendXMLMessageTool.Tests
{
    public class FormTests
    {
        [Fact]
        public void FieldCreatorLaysOutRowsThenCompletesTheDialog()
        {
            Form dialog = new Form();
            FieldCreator fc = new FieldCreator(dialog);
            fc.AddField("Choice", new string[] { "One", "Two" });
            fc.AddField("Text", "typed");
            // Each AddField adds a label and then a value control, so controls 0 and 1 form the
            // first row and 2 and 3 the second.
            Control[] row0 = { dialog.Controls[0], dialog.Controls[1] };
            Control[] row1 = { dialog.Controls[2], dialog.Controls[3] };
            // Rows start at 10 and step by 40, so after two rows the next position is 90.
            Assert.Equal(new[] { 10, 10, 50, 50 }, new[] { row0[0].Top, row0[1].Top, row1[0].Top, row1[1].Top });
            Assert.Equal(90, fc.VerticalPosition);

            fc.Complete();
            int labelWidth = row0[0].Width;
            // Per the assertions below, the value column is 128 pixels plus one vertical scroll
            // bar width.
            int valueWidth = 128 + SystemInformation.VerticalScrollBarWidth;
            Assert.Equal(labelWidth + 10, row0[1].Left);
            Assert.Equal(labelWidth + 10, row1[1].Left);
            Button ok = (Button)dialog.AcceptButton;
            Button cancel = (Button)dialog.CancelButton;
            // Complete moves the position from 90 to 130 and puts the buttons in the band above
            // it, so OK's top is 130 minus its height minus 10.
            Assert.Equal(130, fc.VerticalPosition);
            Assert.Equal(labelWidth + valueWidth + 10, dialog.Width);
            Assert.Equal(130 + ok.Height + 10, dialog.Height);
            Assert.Equal(new System.Drawing.Point(10, 130 - (ok.Height + 10)), ok.Location);
            // Cancel is right-aligned in the dialog with a 10-pixel margin, on the same row as OK.
            Assert.Equal(new System.Drawing.Point(labelWidth + valueWidth - (cancel.Width + 10), ok.Top), cancel.Location);
            // Only the value controls and the buttons are numbered for tabbing, in the order they
            // were added.
            Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { row0[1].TabIndex, row1[1].TabIndex, ok.TabIndex, cancel.TabIndex });
            Assert.Equal(DialogResult.OK, ok.DialogResult);
            Assert.Equal(DialogResult.Cancel, cancel.DialogResult);

            // A drop-down reads back its first item and a text box its given text. An unknown name
            // throws instead of returning null.
            Assert.Equal("One", fc.GetFieldStringValue("Choice"));
            Assert.Equal("typed", fc.GetFieldStringValue("Text"));
            Assert.Throws<KeyNotFoundException>(() => fc.GetFieldStringValue("Missing"));
        }

        [Fact]
        public void DropDownAfterATextBoxReservesItsScrollBar()
        {
            Form dialog = new Form();
            FieldCreator fc = new FieldCreator(dialog);
            fc.AddField("Text", "");
            fc.AddField("Choice", new string[] { "One" });
            fc.Complete();
            // The scroll bar width stays in the dialog width even though the text box came first.
            Assert.Equal(dialog.Controls[0].Width + 128 + SystemInformation.VerticalScrollBarWidth + 10, dialog.Width);
        }

        [Fact]
        public void AlphaAndAlphaNumericChecks()
        {
            SendXMLMessageTool form = new SendXMLMessageTool();
            // IsAlpha accepts only letters, and IsAlphaNumeric rejects spaces and punctuation.
            Assert.True(form.IsAlpha("abcXYZ"));
            Assert.False(form.IsAlpha("abc1"));
            Assert.True(form.IsAlphaNumeric("abc123"));
            Assert.False(form.IsAlphaNumeric("abc 123"));
            Assert.False(form.IsAlphaNumeric("a-b"));
        }
    }
}
