/*
 * Draws gray placeholder text over an empty, unfocused TextBox by hooking its window procedure.
 * After the base control handles a message, paint and focus-loss messages trigger a check. If the
 * box has no text, lacks focus and is not user-painted, the placeholder is drawn with
 * TextRenderer. Its alignment follows TextAlign and RightToLeft. Setting a new placeholder
 * invalidates the control so the next paint shows it.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PhishAlert.UIComponent
{
    public class PlaceHolderTextBox : TextBox
    {
        /// <summary>
        /// Win32 message IDs for losing keyboard focus and for painting.
        /// </summary>
        private const int WM_KILLFOCUS = 0x0008;
        private const int WM_PAINT = 0x000F;

        private string _placeholderText;

        protected override void WndProc(ref Message m)
        {
            // The base runs first so the native painting is done before the placeholder is drawn
            // on top; the reverse order would let the native paint cover it.
            base.WndProc(ref m);

            if (this.ShouldRenderPlaceHolderText(m))
            {
                // A Graphics for the control is created for each qualifying message and disposed
                // right after drawing.
                using (Graphics graphics = this.CreateGraphics())
                {
                    this.DrawPlaceholderText(graphics);
                }
            }
        }

        [Localizable(true)]
        [DefaultValue("")]
        public virtual string PlaceholderText
        {
            get { return this._placeholderText; }
            set
            {
                // Null becomes empty; before any assignment the field is still null, which the
                // render check treats the same as empty.
                if (value == null)
                {
                    value = string.Empty;
                }

                // Only a real change triggers a repaint, and Invalidate is skipped while no window
                // handle exists.
                if (this._placeholderText != value)
                {
                    this._placeholderText = value;
                    if (this.IsHandleCreated)
                    {
                        this.Invalidate();
                    }
                }
            }
        }

        private void DrawPlaceholderText(Graphics graphics)
        {
            // EndEllipsis cuts text too long for the box with an ellipsis, and NoPadding removes
            // the renderer's side padding.
            TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding;
            Rectangle clientRectangle = this.ClientRectangle;
            // In right-to-left mode Left and Right swap: TextAlign Left maps to
            // TextFormatFlags.Right, and Right maps to Default. Every case shifts the rectangle
            // one pixel down, and the Left case also shifts it one pixel right.
            if (this.RightToLeft == RightToLeft.Yes)
            {
                flags |= TextFormatFlags.RightToLeft;
                switch (this.TextAlign)
                {
                    case HorizontalAlignment.Center:
                        flags |= TextFormatFlags.HorizontalCenter;
                        clientRectangle.Offset(0, 1);
                        break;

                    case HorizontalAlignment.Left:
                        flags |= TextFormatFlags.Right;
                        clientRectangle.Offset(1, 1);
                        break;

                    case HorizontalAlignment.Right:
                        flags |= TextFormatFlags.Default;
                        clientRectangle.Offset(0, 1);
                        break;
                }
            }
            else
            {
                flags &= ~TextFormatFlags.RightToLeft;
                switch (this.TextAlign)
                {
                    case HorizontalAlignment.Center:
                        flags |= TextFormatFlags.HorizontalCenter;
                        clientRectangle.Offset(0, 1);
                        break;

                    case HorizontalAlignment.Left:
                        flags |= TextFormatFlags.Default;
                        clientRectangle.Offset(1, 1);
                        break;

                    case HorizontalAlignment.Right:
                        flags |= TextFormatFlags.Right;
                        clientRectangle.Offset(0, 1);
                        break;
                }
            }

            // GrayText on the control's own BackColor makes the text look like a dimmed hint.
            TextRenderer.DrawText(graphics, this.PlaceholderText, this.Font, clientRectangle, SystemColors.GrayText, this.BackColor, flags);
        }

        private bool ShouldRenderPlaceHolderText(in Message m)
        {
            // Example: with PlaceholderText "Search", an empty, unfocused box receiving WM_PAINT
            // gets the hint drawn. After one typed character, TextLength is 1 and nothing is
            // drawn.
            return !string.IsNullOrEmpty(this.PlaceholderText)
                && (m.Msg == WM_PAINT || m.Msg == WM_KILLFOCUS)
                && !this.GetStyle(ControlStyles.UserPaint)
                && !this.Focused
                && this.TextLength == 0;
        }
    }
}
