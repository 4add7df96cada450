/*
 * Computes the pixel height a control needs to show its current text wrapped to its width, by
 * measuring that text with the control's own font and graphics.
 */
namespace PhishAlert.OP
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    internal class WinformsControl_TextActualHeight_Computer
    {
        public int GetActualHeight(Control control)
        {
            int result = 0;
            // https://stackoverflow.com/questions/3539031/c-sharp-winforms-textbox-get-minimum-height
            using (var g = control.CreateGraphics())
            {
                g.PageUnit = GraphicsUnit.Pixel; // IDK, but it fit better with this.

                SizeF size = g.MeasureString(control.Text
                    , control.Font
                    , control.Width)
                ;
                // The height is rounded up and then padded by 2 pixels; for example, a measured
                // 15.2 becomes 16 and then 18.
                result = ((int)Math.Ceiling(size.Height))
                    +2; // a little extra, just in case.
            }
            return result;
        }
    }
}
