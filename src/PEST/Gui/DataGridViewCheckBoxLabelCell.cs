/*
 * Draws a normal checkbox cell, then writes a text label in the right half of the cell, beside the
 * centred box. The label text is read by reflection from the row's data item, using the property
 * name held by the owning DataGridViewCheckBoxLabelColumn. If the row has no bound item, the same
 * property is read from the grid's DataSource list at the row index. Any failure in this lookup is
 * logged, and the label is left empty.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using WH.Common;

namespace Velroren.Welnenex.AquaMod.Business.PEST.Gui
{
    public class DataGridViewCheckBoxLabelCell : DataGridViewCheckBoxCell
    {

        public DataGridViewCheckBoxLabelCell()
            : base()
        {
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
                                      DataGridViewElementStates elementState, object value, object formattedValue,
                                      string errorText, DataGridViewCellStyle cellStyle,
                                      DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {

            Rectangle labelCellBounds = cellBounds;
            string sCellLabel = string.Empty;


            // The label starts 10 pixels right of the cell's centre, e.g. X=100, Width=60 gives
            // X=140, so it clears the centred checkbox, and ends at the cell's right edge.
            labelCellBounds.X = cellBounds.X + cellBounds.Width/2 + 10;
            labelCellBounds.Width = cellBounds.Right - labelCellBounds.X;
            
            labelCellBounds.Height = cellStyle.Font.Height;
            // The label is one font line high and centred vertically, e.g. Y=50, Height=22 with a
            // 14-pixel font gives Y=54.
            labelCellBounds.Y = cellBounds.Y + (cellBounds.Height - labelCellBounds.Height)/2;

            
            // The base class paints the background, border and checkbox first, so the label drawn
            // afterwards appears on top.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

            // The cell only works inside a DataGridViewCheckBoxLabelColumn, which supplies the
            // name of the label property.
            DataGridViewCheckBoxLabelColumn oCurrentColumn = (DataGridViewCheckBoxLabelColumn)this.OwningColumn;

            try
            {
                if (this.OwningRow.DataBoundItem != null)
                {
                    // The property's value is cast to string, so the label property must hold a
                    // string.
                    sCellLabel = (string)this.OwningRow.DataBoundItem.GetType().GetProperty(oCurrentColumn.LabelPropertyName).GetValue(this.OwningRow.DataBoundItem, null);
                }
                else
                {
                    // This branch treats DataSource as an IList and reads the item at rowIndex.
                    sCellLabel = (string)((System.Collections.IList)this.DataGridView.DataSource)[rowIndex].GetType().GetProperty(oCurrentColumn.LabelPropertyName).GetValue(((System.Collections.IList)this.DataGridView.DataSource)[rowIndex], null);  
              }

                
            }
            catch (Exception ex)
            {
                // Painting continues after the exception is logged, so the checkbox still shows,
                // with an empty label.
                Logger.LogException(ex);
            }
            //Change text color

            //Selected: read from the element state, as a shared cell cannot give its Selected
            if ((elementState & DataGridViewElementStates.Selected) != 0)
            {
                using (SolidBrush brush = new SolidBrush(cellStyle.SelectionForeColor))
                {
                    graphics.DrawString(sCellLabel, cellStyle.Font, brush, labelCellBounds);
                }
            }
            else
            {
                using (SolidBrush brush = new SolidBrush(cellStyle.ForeColor))
                {
                    graphics.DrawString(sCellLabel, cellStyle.Font, brush, labelCellBounds);
                }
            }
        }
    }
}
