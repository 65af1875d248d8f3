/*
 * Builds a small three-row table and checks the data engine against it. The tests cover expression
 * columns that recompute when their operands change, Compute and Select filters, and a cascading
 * delete through a relation within one table. They also cover GetChanges copies that are
 * independent of their source, and XML round trips of schema, settings and rows. Numeric results
 * from expressions come back as doubles.
 */
using System;
using System.IO;
using System.Linq;
using FennoRa.Data;
using Xunit;

namespace FennoRaData.Tests
{
	// The in-memory data engine (part 088): expression columns, Compute, Select and XML.
	public class DataTableTests
	{
		/// <summary>
		/// Most tests share these three rows: (2, 1.5, red), (3, 4.0, green) and (5, 0.5, red).
		/// </summary>
		private static DataTable Orders()
		{
			var table = new DataTable("Orders");
			table.Columns.Add("A", typeof(int));
			table.Columns.Add("B", typeof(double));
			table.Columns.Add("C", typeof(string));
			table.Rows.Add(2, 1.5, "red");
			table.Rows.Add(3, 4.0, "green");
			table.Rows.Add(5, 0.5, "red");
			return table;
		}

		[Fact]
		public void ExpressionColumnComputesEachRow()
		{
			DataTable table = Orders();
			table.Columns.Add("Total", typeof(double), "A*B+1");

			// A*B+1 for each row gives 2×1.5+1 = 4, 3×4+1 = 13 and 5×0.5+1 = 3.5.
			Assert.Equal(new[] { 4.0, 13.0, 3.5 }, table.Rows.Select(r => (double)r["Total"]).ToArray());
			// the expression follows later changes of its operands
			table.Rows[0]["A"] = 10;
			// With A set to 10, the first row's Total becomes 10×1.5+1 = 16.
			Assert.Equal(16.0, table.Rows[0]["Total"]);
		}

		[Fact]
		public void ComputeEvaluatesAFilterAgainstOneRow()
		{
			DataTable table = Orders();

			// Row 0 is red and A*B = 3 > 2, so the filter is true. Row 1 is green, so it is false.
			Assert.Equal(true, table.Compute("C = 'red' And A*B > 2", table.Rows[0]));
			Assert.Equal(false, table.Compute("C = 'red' And A*B > 2", table.Rows[1]));
			// Len("green") is 5, which is more than 3, so Iif gives A+2 = 5 as a double. "red" has
			// length 3, so row 2 gives 0.
			Assert.Equal(5.0, table.Compute("Iif(Len(C) > 3, A + 2, 0)", table.Rows[1]));
			Assert.Equal(0.0, table.Compute("Iif(Len(C) > 3, A + 2, 0)", table.Rows[2]));
		}

		[Fact]
		public void ComputeHasNoAggregates()
		{
			// the engine knows no aggregate functions: Sum is an unknown name, as any other
			var error = Assert.Throws<ArgumentException>(() => Orders().Compute("Sum(A)"));
			// The message is compared exactly, so changing the parser's error text breaks this
			// test.
			Assert.Equal("Syntax Error.", error.Message);
		}

		[Fact]
		public void SelectReturnsTheMatchingRows()
		{
			DataTable table = Orders();

			// "r*" matches both red rows, and their B values 1.5 and 0.5 are under 2, giving A = 2
			// and 5. Only the green row is not in ('red').
			Assert.Equal(new[] { 2, 5 }, table.Select("C Like 'r*' And B < 2").Select(r => (int)r["A"]).ToArray());
			Assert.Equal(new[] { 3 }, table.Select("C Not In ('red')").Select(r => (int)r["A"]).ToArray());
			Assert.Equal(3, table.Select().Length);
			// An unclosed parenthesis in the filter is rejected with ArgumentException.
			Assert.Throws<ArgumentException>(() => table.Select("A > (1"));
		}

		[Fact]
		public void CascadeDeleteInOneTableRemovesTheDeletedRow()
		{
			var set = new DataSet();
			var table = new DataTable("Nodes");
			set.Tables.Add(table);
			table.Columns.Add("Id", typeof(int));
			table.Columns.Add("Parent", typeof(int));
			table.Rows.Add(1, 0);
			table.Rows.Add(2, 3);
			table.Rows.Add(3, 0);
			table.Rows.Add(4, 0);
			// The relation links Id to Parent within the same table, so a row's children are the
			// rows whose Parent equals its Id.
			set.Relations.Add(new DataRelation("Tree", table.Columns["Id"], table.Columns["Parent"]));

			// row 3 cascades to its child row 2, which stands before it
			table.Rows[2].Delete();

			// Row 2 is removed along with row 3 even though it stands earlier in the list, and
			// rows 1 and 4 keep their order.
			Assert.Equal(new[] { 1, 4 }, table.Rows.Select(r => (int)r["Id"]).ToArray());
		}

		[Fact]
		public void ColumnEditsOnGetChangesLeaveTheSourceTable()
		{
			DataTable table = Orders();
			table.Columns[0].AutoIncrement = true;
			table.AcceptChanges();
			// After AcceptChanges only row 1 is modified, so GetChanges holds that one row with A
			// = 7 and B = 4.0.
			table.Rows[1]["A"] = 7;

			DataTable changes = table.GetChanges();
			changes.Columns.Add("D", typeof(int));
			changes.Columns.RemoveAt(2);

			// Adding and removing columns on the copy leaves the source's columns and their Table
			// owner unchanged, while the AutoIncrement setting is carried over to the copy.
			Assert.Equal(new[] { "A", "B", "C" }, table.Columns.Select(c => c.ColumnName).ToArray());
			Assert.Same(table, table.Columns[0].Table);
			Assert.Equal(new[] { "A", "B", "D" }, changes.Columns.Select(c => c.ColumnName).ToArray());
			Assert.Equal(new object[] { 7, 4.0 }, new[] { changes.Rows[0]["A"], changes.Rows[0]["B"] });
			Assert.True(changes.Columns[0].AutoIncrement);
		}

		[Fact]
		public void IsNullWithOneArgumentReturnsItsValue()
		{
			DataTable table = Orders();
			table.Rows[0]["C"] = null;

			// With a single argument, IsNull returns that argument's value, which here is null.
			Assert.Null(table.Compute("IsNull(C)", table.Rows[0]));
		}

		[Fact]
		public void XmlRoundTripKeepsSchemaAndRows()
		{
			var set = new DataSet("Shop");
			set.Tables.Add(Orders());
			// WriteXml must escape the markup characters in this value, and reading must restore
			// them unchanged.
			set.Tables["Orders"].Rows[1]["C"] = "a <b> & 'c'";
			var stream = new MemoryStream();
			set.WriteXml(stream);

			var copy = new DataSet();
			copy.ReadXml(new MemoryStream(stream.ToArray()));

			Assert.Equal("Shop", copy.DataSetName);
			DataTable table = copy.Tables["Orders"];
			Assert.Equal(new[] { typeof(int), typeof(double), typeof(string) }, table.Columns.Select(c => c.DataType).ToArray());
			Assert.Equal(new object[] { 3, 4.0, "a <b> & 'c'" }, new[] { table.Rows[1]["A"], table.Rows[1]["B"], table.Rows[1]["C"] });
			Assert.Equal(3, table.Rows.Count);
			// Rows read from XML come back in the Unchanged state.
			Assert.Equal(DataRowState.Unchanged, table.Rows[0].RowState);
		}

		private static DataSet RoundTrip(DataSet set)
		{
			// The written bytes are passed on through ToArray, so ReadXml starts at the beginning
			// and fills a separate DataSet.
			var stream = new MemoryStream();
			set.WriteXml(stream);
			var copy = new DataSet();
			copy.ReadXml(new MemoryStream(stream.ToArray()));
			return copy;
		}

		[Fact]
		public void ObjectColumnTextWithMarkupRoundTrips()
		{
			var table = new DataTable("Notes");
			// A column of type object mapped as an element must still return its markup text
			// exactly as it was stored.
			table.Columns.Add("Text", typeof(object)).ColumnMapping = MappingType.Element;
			table.Rows.Add("a <b> & c");
			var set = new DataSet("Shop");
			set.Tables.Add(table);

			Assert.Equal("a <b> & c", RoundTrip(set).Tables["Notes"].Rows[0]["Text"]);
		}

		[Fact]
		public void NonNullableElementColumnReadsBackNonNullable()
		{
			var table = new DataTable("Orders");
			DataColumn column = table.Columns.Add("Name", typeof(string));
			column.ColumnMapping = MappingType.Element;
			column.AllowDBNull = false;
			table.Rows.Add("Pencil");
			var set = new DataSet("Shop");
			set.Tables.Add(table);

			// AllowDBNull = false on an element column has to be kept in the written schema.
			Assert.False(RoundTrip(set).Tables["Orders"].Columns["Name"].AllowDBNull);
		}

		[Fact]
		public void CaseSensitiveDataSetReadsBackCaseSensitive()
		{
			var set = new DataSet("Shop");
			set.Tables.Add(Orders());
			set.CaseSensitive = true;

			// The set's CaseSensitive setting survives the XML round trip.
			Assert.True(RoundTrip(set).CaseSensitive);
		}
	}
}
