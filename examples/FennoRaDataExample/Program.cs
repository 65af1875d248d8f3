using System;
using System.IO;
using FennoRa.Data;

// The in-memory data engine of the XAML suite (part 088): a table with a computed column,
// a filtered selection, and the data set written as XML (to a file when one is named).
class Program
{
	static void Main(string[] args)
	{
		var orders = new DataTable("Orders");
		orders.Columns.Add("Product", typeof(string));
		orders.Columns.Add("Quantity", typeof(int));
		orders.Columns.Add("Price", typeof(double));
		orders.Columns.Add("Total", typeof(double), "Quantity * Price");
		orders.Rows.Add("Pencil", 12, 0.5);
		orders.Rows.Add("Notebook", 3, 2.25);
		orders.Rows.Add("Stapler", 1, 7.9);

		foreach (DataRow row in orders.Rows)
			Console.WriteLine("{0,-10} {1,3} x {2,5:0.00} = {3,6:0.00}", row["Product"], row["Quantity"], row["Price"], row["Total"]);

		Console.WriteLine();
		Console.WriteLine("Total > 5 And Product Like 'N*':");
		foreach (DataRow row in orders.Select("Total > 5 And Product Like 'N*'"))
			Console.WriteLine("  " + row["Product"]);

		var shop = new DataSet("Shop");
		shop.Tables.Add(orders);
		Console.WriteLine();
		if (args.Length > 0)
		{
			using (var file = File.Create(args[0]))
				shop.WriteXml(file);
			Console.WriteLine("Written to " + args[0]);
		}
		else
		{
			Console.WriteLine(shop.GetXml());
		}
	}
}
