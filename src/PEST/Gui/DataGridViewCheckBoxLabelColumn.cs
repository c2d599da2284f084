/*
 * Checkbox column whose cells also draw a label; it uses the label cell as its template and stores
 * which property the label is read from.
 */
using System.Windows.Forms;

namespace Velroren.Welnenex.AquaMod.Business.PEST.Gui
{
    public class DataGridViewCheckBoxLabelColumn : DataGridViewCheckBoxColumn
    {
        private string m_labelPropertyName;

        public DataGridViewCheckBoxLabelColumn() : base()
        {
            CellTemplate = new Velroren.Welnenex.AquaMod.Business.PEST.Gui.DataGridViewCheckBoxLabelCell();
        }

        /// <summary>
        /// The named property must return a string on each row's item.
        /// </summary>
        public string LabelPropertyName
        {
            get { return m_labelPropertyName; }
            set { m_labelPropertyName = value; }
        }
    }
}
