// Stand-in for the host application: the general pages of a data object's settings window.
using System.Windows.Forms;
using Velroren.Welnenex.AquaMod.Backbone.Utility;

namespace Velroren.Welnenex.AquaMod.Backbone.WinForms
{
	/// <summary>
	/// Lists "/General/Details" (coordinate system, warning, error and ignored record counts).
	/// </summary>
	public class PageGeneralDetails : PageBase
	{
		public PageGeneralDetails()
		{
			Path = StringKey.Path_General_Details;
		}
	}

	/// <summary>
	/// Lists "/General/Statistics/General"; panel2 shows its summary text.
	/// </summary>
	public class PageGeneralStatisticsGeneral : PageBase
	{
		public Panel panel2;
		private readonly TextBox m_summary;

		public PageGeneralStatisticsGeneral()
		{
			Path = StringKey.Path_GeneralStatisticsGeneral;

			m_summary = new TextBox();
			m_summary.Dock = DockStyle.Fill;
			m_summary.Multiline = true;
			m_summary.ReadOnly = true;

			panel2 = new Panel();
			panel2.Dock = DockStyle.Bottom;
			panel2.Height = 60;
			panel2.Controls.Add(m_summary);
			Controls.Add(panel2);
		}

		public override void ShowTable(PropertyTable table)
		{
			base.ShowTable(table);
			object summary = table == null ? null : table[StringKey.Summary];
			m_summary.Text = summary == null ? string.Empty : summary.ToString();
		}
	}

	/// <summary>
	/// Lists "/General/Statistics"; above the list, GeneralInfoPage shows the general statistics
	/// it holds ("/General/Statistics/General").
	/// </summary>
	public class PageGeneralStatistics : PageBase
	{
		private readonly PageGeneralStatisticsGeneral m_generalInfoPage;

		public PageGeneralStatistics()
		{
			Path = StringKey.Path_GeneralStatistics;

			m_generalInfoPage = new PageGeneralStatisticsGeneral();
			m_generalInfoPage.Dock = DockStyle.Top;
			m_generalInfoPage.Height = 150;
			Controls.Add(m_generalInfoPage);
		}

		public PageGeneralStatisticsGeneral GeneralInfoPage
		{
			get { return m_generalInfoPage; }
		}

		public override void ShowTable(PropertyTable table)
		{
			base.ShowTable(table);
			m_generalInfoPage.ShowTable(table == null ? null : table[m_generalInfoPage.Path] as PropertyTable);
		}
	}
}
