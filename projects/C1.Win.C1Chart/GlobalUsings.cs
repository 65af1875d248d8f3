// Build glue for code written for two targets at once.
// The compact-framework drawing code names DashStyle and Matrix without a using of their namespace.
global using System.Drawing.Drawing2D;
// The chart has its own serialization attribute in C1.Win.C1ChartBase, the one its serializer
// reads; files of other namespaces that import System.ComponentModel as well mean that one.
global using DesignerSerializationVisibility = C1.Win.C1ChartBase.DesignerSerializationVisibility;
global using DesignerSerializationVisibilityAttribute = C1.Win.C1ChartBase.DesignerSerializationVisibilityAttribute;
// C1.Util.CFTools, named without its namespace by the chart's drawing code.
global using CFTools = C1.Util.CFTools;
