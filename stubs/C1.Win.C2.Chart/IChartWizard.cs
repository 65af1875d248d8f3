// Stand-in for the chart-wizard interface of another product (C1.Win.C2.Chart), which is not
// here. It holds the members that the chart's designer (ChartWizard, ChartWizardForm) calls.
// Its members take the designer's own WizardProps and ChartType, so it is compiled into
// C1.Win.C1Chart instead of an assembly of its own, which would have to reference the chart back.
using C1.Win.C1Chart.Designer;

namespace C1.Win.C2.Chart
{
	/// <summary>
	/// What the wizard's pages ask of the chart they edit.
	/// </summary>
	public interface IChartWizard
	{
		void Apply(WizardProps wp);
		bool Test(WizardProps wp);
		ChartType GetChartType();
		void SetDataObject(object obj);
		string[] SetupSeries();
		void AddSeries(WizardProps wp);
		void RemoveSeries(int index);
		void MoveSeries(int index, bool moveUp);
		void SetSeriesObject(object obj, int index);
		void DrawImage(object obj, int w, int h);
		void UpdateTitle(string header, string text, bool visible, int compass);
		void GetTitleParameters(string header, object obj, out string text, out bool visible, out int compass);
		void SaveState();
	}
}
