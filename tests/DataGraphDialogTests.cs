/*
 * Drives the Data Graph dialog without showing it: reflection reaches its private tree, graph,
 * save dialog and event handlers. Checking tree nodes adds one curve per item in checking order,
 * each timer tick adds one point per curve, and logging writes a header plus one row per tick to
 * the chosen file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ElmeRio;
using Xunit;
using ZedGraph;

public class DataGraphDialogTests
{
    static object Field(DataGraphDialog dialog, string name)
    {
        // GetField returns null for a renamed field, so a rename fails here with a
        // NullReferenceException rather than an assertion.
        return typeof(DataGraphDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
    }

    static void Call(DataGraphDialog dialog, string name)
    {
        // The handler gets a null sender and empty EventArgs, so the test can press buttons and
        // fire the timer directly.
        typeof(DataGraphDialog).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, EventArgs.Empty });
    }

    [Fact]
    public void CheckedItemsPlotAndLogScaledValuesAgainstTime()
    {
        FirmwareDefinition firmware = FirmwareDefinitionTests.LoadExample();
        DataGraphDialog dialog = new DataGraphDialog();
        string log_path = Path.GetTempFileName();
        dialog.SetFirmwareReference(firmware);
        TreeView tree = (TreeView)Field(dialog, "dataItemTreeView");
        GraphPane pane = ((ZedGraphControl)Field(dialog, "graphControl")).GraphPane;

        tree.Nodes[0].Nodes[0].Checked = true;      // Accel X
        tree.Nodes[0].Nodes[3].Checked = true;      // Sample count
        Assert.Equal(2, pane.CurveList.Count);
        Assert.Equal("Accel X", pane.CurveList[0].Label.Text);
        Assert.Equal("Sample count", pane.CurveList[1].Label.Text);

        // 0x07D00000 puts 2000 in the upper 16 bits, which the 0.001 scale factor turns into the
        // plotted 2.0.
        firmware.SetRegisterContents(16, 0x07D00000);   // Accel X 2000 x 0.001
        firmware.SetRegisterContents(18, 7);
        firmware.UpdateItemsFromRegisters(1);
        ((SaveFileDialog)Field(dialog, "saveFileDialog1")).FileName = log_path;
        Call(dialog, "startLoggingButton_Click");
        Call(dialog, "timer1_Tick");
        // The log header asserted below still has only the two columns checked before logging
        // began.
        tree.Nodes[0].Nodes[1].Checked = true;      // Accel Y, while logging
        // The pause makes the second tick's time strictly later, which the X comparison relies on.
        Thread.Sleep(20);
        Call(dialog, "timer1_Tick");
        Call(dialog, "stopLoggingButton_Click");
        dialog.Dispose();

        IPointList points = pane.CurveList[0].Points;
        Assert.Equal(2, points.Count);
        Assert.Equal(2.0, points[0].Y, 4);
        Assert.Equal(7.0, pane.CurveList[1].Points[1].Y);
        Assert.True(points[1].X > points[0].X);
        string[] log = File.ReadAllLines(log_path);
        Assert.Equal("Time (s),Accel X,Sample count", log[0]);
        // Each row repeats the plotted time and value, formatted with default double ToString,
        // then the sample count.
        Assert.Equal(points[0].X + "," + points[0].Y + ",7", log[1]);
        Assert.Equal(points[1].X + "," + points[1].Y + ",7", log[2]);
    }
}
