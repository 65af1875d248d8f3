/*
 * Gives each newly created designer item default size values, set as doubles: Width 480 and Height
 * 400.
 */
using Microsoft.Windows.Design.Model;

namespace FennoRa.Schedule.Design
{
	class C1SchedulerDefaults: DefaultInitializer
	{
		public C1SchedulerDefaults() : base()
		{
			
		}

		public override void InitializeDefaults(ModelItem item)
		{
			item.Properties["Width"].SetValue(480d);
			item.Properties["Height"].SetValue(400d);
		}
	}
}
