/*
 * Exercises Form1 end to end. Each test points the NEXYS3_DATA environment variable at a temporary
 * file of lines "x y y2", builds the form, calls its handlers directly, and then checks
 * labelStatus, numPoints, Module1's static buffers and the unmanaged graph. Parallel runs are
 * turned off because every test shares that variable and those static buffers. Pixels are checked
 * by painting into an off-screen bitmap.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FTDI_NEXYS3;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The window's work through Form1 as Module1.main creates it, with the stand-in board of stubs/
/// reading the data file that each test writes.
/// </summary>
public unsafe class Form1Tests
{
    /// <summary>
    /// Five rows of x, y and y2; x runs 1000..5000, y 10..250 and y2 5..400.
    /// </summary>
    const string DATA = "1000 10 5\n2000 50 400\n3000 120 300\n4000 200 20\n5000 250 30\n";

    /// <summary>
    /// The file is left in place, so a test can rewrite it and measure again.
    /// </summary>
    static Form1 OpenBoard(string data)
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, data);
        Environment.SetEnvironmentVariable("NEXYS3_DATA", path);
        Form1 form = new Form1();
        form.buttonOpen_Click(null, EventArgs.Empty);
        return form;
    }

    /// <summary>
    /// Calls the paint handler into a bitmap the size of pictureBox1 and reads the nearest pixel.
    /// </summary>
    static Color PaintedAt(Form1 form, double x, double y)
    {
        Bitmap bitmap = new Bitmap(form.pictureBox1.Width, form.pictureBox1.Height);
        Graphics g = Graphics.FromImage(bitmap);
        form.pictureBox1_Paint(null, new PaintEventArgs(g, new Rectangle(0, 0, bitmap.Width, bitmap.Height)));
        return bitmap.GetPixel((int)Math.Round(x), (int)Math.Round(y));
    }

    [Fact]
    public void Start_shows_an_empty_framed_box()
    {
        Form1 form = new Form1();
        Assert.Equal(0, form.graph->graph_refresh);
        Assert.Equal(form.pictureBox1.Width, form.graph->width);
        // A fresh form paints only the background: a black frame pixel at the corner and white
        // inside.
        Assert.Equal(Color.Black.ToArgb(), PaintedAt(form, 1, 1).ToArgb());
        Assert.Equal(Color.White.ToArgb(), PaintedAt(form, 100, 100).ToArgb());
    }

    [Fact]
    public void Open_without_a_device_says_so()
    {
        // With NEXYS3_DATA cleared, the open finds no device and handle stays null.
        Environment.SetEnvironmentVariable("NEXYS3_DATA", null);
        Form1 form = new Form1();
        form.buttonOpen_Click(null, EventArgs.Empty);
        Assert.Equal("No device found", form.labelStatus.Text);
        Assert.True(form.handle == null);
    }

    [Fact]
    public void Measure_refuses_a_closed_board_and_an_empty_answer()
    {
        Environment.SetEnvironmentVariable("NEXYS3_DATA", null);
        Form1 closed = new Form1();
        closed.buttonMeasure_Click(null, EventArgs.Empty);
        Assert.Equal("Open the board first", closed.labelStatus.Text);

        // An empty file answers with count 0, which the count check rejects before numPoints or
        // the graph change.
        Form1 form = OpenBoard("");
        Assert.True(form.handle != null);
        form.buttonMeasure_Click(null, EventArgs.Empty);
        Assert.Equal("Wrong number of points: 0", form.labelStatus.Text);
        Assert.Equal(0, form.numPoints);
        Assert.Equal(0, form.graph->graph_refresh);
    }

    [Fact]
    public void Open_and_measure_fill_the_buffers_and_the_graph()
    {
        Form1 form = OpenBoard(DATA);
        // On a successful open, the status label shows the description of device 0.
        Assert.Equal("Nexys3 board (stand-in)", form.labelStatus.Text);
        form.buttonMeasure_Click(null, EventArgs.Empty);
        Assert.Equal("5 points", form.labelStatus.Text);
        Assert.Equal(5, form.numPoints);
        Assert.Equal(3000, Module1.osaX[2]);
        Assert.Equal(120, Module1.osaY[2]);
        Assert.Equal(300, Module1.osaY2[2]);
        Assert.Equal(1, form.graph->graph_refresh);
        // x 1000..5000 pads to a lower bound of 900, and y 10..250 starts the scale at 0.
        Assert.Equal(900, form.graph->rangelower);
        Assert.Equal(0, form.graph->rangelower2);

        // The board reads the file anew at each measurement
        File.WriteAllText(Environment.GetEnvironmentVariable("NEXYS3_DATA"), "10 1 2\n20 3 4\n");
        form.buttonMeasure_Click(null, EventArgs.Empty);
        Assert.Equal(2, form.numPoints);
        Assert.Equal(20, Module1.osaX[1]);
        Assert.Equal(4, Module1.osaY2[1]);
    }

    [Fact]
    public void Marker_kind_without_middle_frequency_keeps_the_graph()
    {
        Form1 form = OpenBoard(DATA);
        form.buttonMeasure_Click(null, EventArgs.Empty);
        // Index 6 is "From zero with marker"; with an empty text box, graphKind and the bounds
        // stay those of the linear graph.
        form.comboBoxKind.SelectedIndex = 6;
        Assert.Equal("Enter the middle frequency", form.labelStatus.Text);
        Assert.Equal(0, form.graphKind);
        Assert.Equal(900, form.graph->rangelower);

        form.textBoxMiddleFrequency.Text = "3000";
        // Index 3 is "Logarithmic with marker"; y 10..250 starts the log scale at the decade 10.
        form.comboBoxKind.SelectedIndex = 3;
        Assert.Equal(3, form.graphKind);
        Assert.Equal(10, form.graph->rangelower2);
    }

    [Fact]
    public void Paint_draws_each_point_where_the_graph_maps_it()
    {
        Form1 form = OpenBoard(DATA);
        // Resize fires here, so the graph is 600 x 300 before measuring: the plot spans x 60..580
        // and y 40..270, and y = 120 lands at 270 - 120 * 230 / 270 ≈ 167.8.
        form.pictureBox1.Size = new Size(600, 300);
        form.buttonMeasure_Click(null, EventArgs.Empty);
        double x = 60 + 2100 * 520.0 / 4400;
        Assert.Equal(Color.Blue.ToArgb(), PaintedAt(form, x, 270 - 120 * 230.0 / 270).ToArgb());

        form.comboBoxKind.SelectedIndex = 2;
        Assert.Equal(Color.Blue.ToArgb(), PaintedAt(form, x, 270 - (Math.Log10(120) - 1) * 115).ToArgb());

        // In dual axis mode the right axis at 540 leaves 480 px for x, and the second series is
        // drawn in DarkBlue against its own scale.
        form.comboBoxKind.SelectedIndex = 7;
        double y2 = 270 - (300 - form.graph->rangelower3) * form.graph->scale3;
        Assert.Equal(Color.DarkBlue.ToArgb(), PaintedAt(form, 60 + 2100 * 480.0 / 4400, y2).ToArgb());
    }

    [Fact]
    public void Resize_follows_the_window()
    {
        Form1 form = OpenBoard(DATA);
        form.buttonMeasure_Click(null, EventArgs.Empty);
        int width = form.graph->width;
        // pictureBox1 is anchored on both sides, so widening the client area widens the box, and
        // the Resize handler moves the right end of the x axis to width - 20.
        form.ClientSize = new Size(form.ClientSize.Width + 200, form.ClientSize.Height);
        Assert.Equal(width + 200, form.graph->width);
        Assert.Equal(width + 200 - 20, form.graph->axes[2]);
    }

    [Fact]
    public void Close_closes_the_device_and_frees_the_graph()
    {
        Form1 form = OpenBoard(DATA);
        form.buttonMeasure_Click(null, EventArgs.Empty);
        void* handle = form.handle;
        uint queued;
        form.Form1_FormClosed(null, new FormClosedEventArgs(CloseReason.UserClosing));
        // A status of 1 is the D2XX FT_INVALID_HANDLE code, showing that the device was closed.
        Assert.Equal(1u, Module1.FT_GetQueueStatus(handle, &queued));
        Assert.Equal(0, form.graph->axes_count);
        Assert.Equal(0, form.graph->graph_refresh);
    }
}
