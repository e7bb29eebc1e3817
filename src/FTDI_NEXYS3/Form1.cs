/*
 * Opens the first FTDI device as a 115200-baud serial link, asks the board for a measurement with
 * the single byte 'M', and plots the points it returns. The answer goes into Module1's shared
 * osaX, osaY and osaY2 buffers, and numPoints records how many of them are valid. Recalculate uses
 * the combo box item to pick a Module1 Calculate* routine, which turns those buffers into the
 * unmanaged graphComplex that graph points to. pictureBox1_Paint then draws the stored grid, axes,
 * labels and points from it. Closing the form closes the device and passes graph to destroyData.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace FTDI_NEXYS3
{
    /// <summary>
    /// Main window: opens the Nexys3 board through its FTDI chip, measures into Module1's buffers
    /// and plots the measurement with the graph kind picked in comboBoxKind.
    /// </summary>
    public unsafe partial class Form1 : Form
    {
        const uint FT_OK = 0;
        const uint FT_OPEN_BY_DESCRIPTION = 2;
        const uint FT_LIST_BY_INDEX = 0x40000000;
        /// <summary>
        /// buttonMeasure_Click rejects any count above this, so each block read into osaX, osaY and
        /// osaY2 fits; at the limit a block is 16384 * 8 = 131072 bytes.
        /// </summary>
        const int BUFFER_SIZE = 16384; // doubles in osaX, osaY and osaY2

        /* Items of comboBoxKind, in their order */
        const int KIND_LINEAR = 0;
        const int KIND_LINEAR_TWO = 1;
        const int KIND_LOG = 2;
        const int KIND_LOG_MARKER = 3;
        const int KIND_LOG_CLAMPED = 4;
        const int KIND_FROM_ZERO = 5;
        const int KIND_FROM_ZERO_MARKER = 6;
        /// <summary>
        /// Recalculate and pictureBox1_Paint compare SelectedIndex and graphKind against these
        /// values, so they must keep the designer's Items order.
        /// </summary>
        const int KIND_DUAL_AXIS = 7;

        /// <summary>
        /// Points to memory from Marshal.AllocHGlobal, filled by Module1.initializeGraph; the
        /// Module1 graph routines and the paint handler all work through this one pointer.
        /// </summary>
        internal graphComplex* graph;
        internal void* handle;      // open device, null while closed
        internal int numPoints;     // points of the last measurement
        /// <summary>
        /// Paint reads this rather than SelectedIndex, because a marker kind without a middle
        /// frequency changes the combo box but not the stored graph.
        /// </summary>
        internal int graphKind;     // kind the graph buffers were calculated for

        public Form1()
        {
            // Must run first, so pictureBox1 already has its size when the graph is initialized
            // from it.
            InitializeComponent();
            // AllocHGlobal memory is not zeroed, which is why initializeGraph is called on it
            // before anything reads the fields.
            graph = (graphComplex*)Marshal.AllocHGlobal(sizeof(graphComplex)).ToPointer();
            Module1.initializeGraph(graph, pictureBox1.Width, pictureBox1.Height);
            Module1.AllocateAxisX();
            Module1.AllocateAxisY();
            Module1.AllocateAxisY2();
            // Raises SelectedIndexChanged and so calls Recalculate once; with numPoints still 0
            // that only invalidates the empty box.
            comboBoxKind.SelectedIndex = KIND_LINEAR;
            // Hooked only after graph is set up, because the handler passes graph to resizeLocal.
            pictureBox1.Resize += new EventHandler(pictureBox1_Resize);
        }

        /// <summary>
        /// Each failing step shows its status and returns. handle is assigned only after the open
        /// and all four settings succeed, so the null check in buttonMeasure_Click means the device
        /// is open and configured.
        /// </summary>
        internal void buttonOpen_Click(object sender, EventArgs e)
        {
            uint numDevices = 0;
            uint status;
            // Receives the description of device 0 as a zero-terminated byte string; it is then
            // passed to FT_OpenEx and shown on success.
            byte* description = stackalloc byte[64];
            void* device = null;

            status = Module1.FT_CreateDeviceInfoList(&numDevices);
            if (status != FT_OK)
            {
                labelStatus.Text = "FT_CreateDeviceInfoList failed, status " + status;
                return;
            }
            if (numDevices == 0)
            {
                labelStatus.Text = "No device found";
                return;
            }
            // With FT_LIST_BY_INDEX the first argument is the device index, here 0, and with
            // FT_OPEN_BY_DESCRIPTION the call returns that device's description.
            status = Module1.FT_ListDevices((void*)0, description, FT_LIST_BY_INDEX | FT_OPEN_BY_DESCRIPTION);
            if (status != FT_OK)
            {
                labelStatus.Text = "FT_ListDevices failed, status " + status;
                return;
            }
            status = Module1.FT_OpenEx(description, FT_OPEN_BY_DESCRIPTION, &device);
            if (status != FT_OK)
            {
                labelStatus.Text = "FT_OpenEx failed, status " + status;
                return;
            }
            // 115200 baud, 8 bits, 1 stop bit, no parity, no flow control, 1 s timeouts
            status = Module1.FT_SetBaudRate(device, 115200);
            // Each setting runs only while every earlier one returned FT_OK, so status ends up
            // holding the first failure.
            if (status == FT_OK)
            {
                status = Module1.FT_SetDataCharacteristics(device, 8, 0, 0);
            }
            if (status == FT_OK)
            {
                status = Module1.FT_SetFlowControl(device, 0, 0, 0);
            }
            if (status == FT_OK)
            {
                status = Module1.FT_SetTimeouts(device, 1000, 1000);
            }
            if (status != FT_OK)
            {
                // handle has not been assigned yet, so nothing else would close this device.
                Module1.FT_Close(device);
                labelStatus.Text = "Setting up the device failed, status " + status;
                return;
            }
            handle = device;
            // new string(sbyte*) reads up to the terminating zero byte.
            labelStatus.Text = new string((sbyte*)description);
        }

        /// <summary>
        /// Waits until the queue holds at least bytes, polling every 10 ms. Returns false when the
        /// queue has not grown for about a second or the status is not FT_OK.
        /// </summary>
        private bool WaitForQueue(uint bytes)
        {
            uint queued = 0;
            uint previous = 0;
            int idle = 0;
            while (true)
            {
                // Any status other than FT_OK ends the wait, and that status is shown.
                uint status = Module1.FT_GetQueueStatus(handle, &queued);
                if (status != FT_OK)
                {
                    labelStatus.Text = "FT_GetQueueStatus failed, status " + status;
                    return false;
                }
                // This is checked before sleeping, so data that is already queued returns at once.
                if (queued >= bytes)
                {
                    return true;
                }
                // When the queue grows, idle restarts at 0 and is then raised to 1. After 99 more
                // polls without growth it reaches 100, and the next poll fails: about 100 sleeps
                // of 10 ms. A queue that keeps growing, however slowly, never times out.
                if (queued > previous)
                {
                    previous = queued;
                    idle = 0;
                }
                else if (idle >= 100)
                {
                    labelStatus.Text = "No answer from the board";
                    return false;
                }
                idle = idle + 1;
                Module1.Sleep(10);
            }
        }

        /// <summary>
        /// Sends 'M', reads the length prefix, then reads three blocks of doubles straight into
        /// Module1's buffers. numPoints and the graph change only after every read has succeeded.
        /// </summary>
        internal void buttonMeasure_Click(object sender, EventArgs e)
        {
            byte request = (byte)'M';
            int count = 0;
            uint done = 0;
            uint status;

            if (handle == null)
            {
                labelStatus.Text = "Open the board first";
                return;
            }
            status = Module1.FT_Write(handle, &request, 1, &done);
            if (status != FT_OK)
            {
                labelStatus.Text = "FT_Write failed, status " + status;
                return;
            }
            // The answer: a 4-byte little-endian count, then count doubles of X, Y and Y2
            if (!WaitForQueue(4))
            {
                return;
            }
            // The four bytes are copied straight into count, so the little-endian prefix lines up
            // with the int layout on a little-endian host.
            status = Module1.FT_Read(handle, &count, 4, &done);
            if (status != FT_OK)
            {
                labelStatus.Text = "FT_Read failed, status " + status;
                return;
            }
            // A board answering with count 0 ends here with "Wrong number of points: 0", and
            // numPoints and the graph are left unchanged.
            if (count <= 0 || count > BUFFER_SIZE)
            {
                labelStatus.Text = "Wrong number of points: " + count;
                return;
            }
            // Bytes per series. For 5 points this is 5 * 8 = 40, so the wait is for 120 bytes,
            // meaning all three series are queued before the first read.
            uint block = (uint)count * sizeof(double);
            if (!WaitForQueue(3 * block))
            {
                return;
            }
            status = Module1.FT_Read(handle, Module1.osaX, block, &done);
            if (status == FT_OK)
            {
                status = Module1.FT_Read(handle, Module1.osaY, block, &done);
            }
            if (status == FT_OK)
            {
                status = Module1.FT_Read(handle, Module1.osaY2, block, &done);
            }
            if (status != FT_OK)
            {
                labelStatus.Text = "FT_Read failed, status " + status;
                return;
            }
            // Set only here, after all three reads, so paint never walks more points than the last
            // complete answer held.
            numPoints = count;
            labelStatus.Text = count + " points";
            Recalculate();
        }

        /// <summary>
        /// Calculates the graph of the measurement with the picked kind, then repaints. A marker kind
        /// without a numeric middle frequency leaves the graph as it is.
        /// </summary>
        internal void Recalculate()
        {
            int kind = comboBoxKind.SelectedIndex;
            double middleFrequency = 0;

            // With no measurement there is nothing to calculate, but invalidating still repaints
            // the cleared background.
            if (numPoints == 0)
            {
                pictureBox1.Invalidate();
                return;
            }
            // TryParse uses the current culture. Returning here leaves graph and graphKind as the
            // last calculation set them, so paint still matches the stored lines.
            if ((kind == KIND_LOG_MARKER || kind == KIND_FROM_ZERO_MARKER) && !double.TryParse(textBoxMiddleFrequency.Text, out middleFrequency))
            {
                labelStatus.Text = "Enter the middle frequency";
                return;
            }
            // The two-series and dual-axis routines also take osaY2; the two marker kinds call
            // overloads that take middleFrequency.
            switch (kind)
            {
                case KIND_LINEAR:
                    Module1.CalculateGraph(graph, Module1.osaX, Module1.osaY, numPoints);
                    break;
                case KIND_LINEAR_TWO:
                    Module1.CalculateGraph(graph, Module1.osaX, Module1.osaY, Module1.osaY2, numPoints);
                    break;
                case KIND_LOG:
                    Module1.CalculateLogGraph(graph, Module1.osaX, Module1.osaY, numPoints);
                    break;
                case KIND_LOG_MARKER:
                    Module1.CalculateLogGraph(graph, Module1.osaX, Module1.osaY, numPoints, middleFrequency);
                    break;
                case KIND_LOG_CLAMPED:
                    Module1.CalculateClampedLogGraph(graph, Module1.osaX, Module1.osaY, numPoints);
                    break;
                case KIND_FROM_ZERO:
                    Module1.CalculateGraphFromZero(graph, Module1.osaX, Module1.osaY, numPoints);
                    break;
                case KIND_FROM_ZERO_MARKER:
                    Module1.CalculateGraphFromZero(graph, Module1.osaX, Module1.osaY, numPoints, middleFrequency);
                    break;
                case KIND_DUAL_AXIS:
                    Module1.CalculateDualAxisGraph(graph, Module1.osaX, Module1.osaY, Module1.osaY2, numPoints);
                    break;
            }
            graphKind = kind;
            pictureBox1.Invalidate();
        }

        internal void comboBoxKind_SelectedIndexChanged(object sender, EventArgs e)
        {
            Recalculate();
        }

        internal void pictureBox1_Resize(object sender, EventArgs e)
        {
            // resizeLocal gives the graph the new box size, and Recalculate then rebuilds the
            // stored lines and labels for that size.
            Module1.resizeLocal(graph, pictureBox1.Width, pictureBox1.Height);
            Recalculate();
        }

        /// <summary>
        /// A stored line is four doubles in pixels: x1, y1, x2, y2.
        /// </summary>
        private static void DrawStoredLine(Graphics g, Pen pen, double* line)
        {
            g.DrawLine(pen, (float)line[0], (float)line[1], (float)line[2], (float)line[3]);
        }

        /// <summary>
        /// A stored label is three doubles: value, x, y. The value is rounded on a copy, so the
        /// stored value is unchanged; for example, 1234 is drawn as 1200.
        /// </summary>
        private void DrawStoredDesc(Graphics g, double* desc)
        {
            double value = desc[0];
            Module1.RoundSignificant(graph, &value);
            g.DrawString(value.ToString(), Font, Brushes.Black, (float)desc[1], (float)desc[2]);
        }

        internal void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int i;

            Module1.ClearBackgroundGraph(g, pictureBox1.Width, pictureBox1.Height);
            // graph_refresh is 0 before any calculation and after destroyData, so only the cleared
            // box is shown then.
            if (graph->graph_refresh != 1)
            {
                return;
            }
            Pen gridPen = new Pen(Color.LightGray, 1);
            Pen axisPen = new Pen(Color.Black, 2);
            // Grid counts are intervals, so count + 1 lines are drawn; for example, 11 intervals
            // of 400 from 900 give lines from 900 through 5300.
            for (i = 0; i < graph->grid_v_count + 1; i++)
            {
                DrawStoredLine(g, gridPen, graph->grid_v + i * 4);
            }
            for (i = 0; i < graph->grid_h_count + 1; i++)
            {
                DrawStoredLine(g, gridPen, graph->grid_h + i * 4);
            }
            for (i = 0; i < graph->axes_count; i++)
            {
                DrawStoredLine(g, axisPen, graph->axes + i * 4);
            }
            gridPen.Dispose();
            axisPen.Dispose();
            for (i = 0; i < graph->desc_x_count; i++)
            {
                DrawStoredDesc(g, graph->desc_x + i * 3);
            }
            // The log kinds store their top label at index grid_h_count, past desc_y_count
            for (i = 0; i < graph->grid_h_count + 1; i++)
            {
                DrawStoredDesc(g, graph->desc_y + i * 3);
            }
            for (i = 0; i < graph->desc_y2_count; i++)
            {
                DrawStoredDesc(g, graph->desc_y2 + i * 3);
            }
            // The marker line exists only for the two kinds whose calculation took a middle
            // frequency.
            if (graphKind == KIND_LOG_MARKER || graphKind == KIND_FROM_ZERO_MARKER)
            {
                Pen markerPen = new Pen(Color.Green, 2);
                DrawStoredLine(g, markerPen, graph->marker);
                markerPen.Dispose();
            }

            bool logKind = graphKind == KIND_LOG || graphKind == KIND_LOG_MARKER || graphKind == KIND_LOG_CLAMPED;
            double bottom = graph->height - graph->margin_bottom;
            for (i = 0; i < numPoints; i++)
            {
                // On a 600 x 300 box with lower bound 900 and scale 520 / 4400, x = 3000 maps to
                // 60 + 2100 * 520 / 4400 ≈ 308.2.
                double x = graph->margin_left + (Module1.osaX[i] - graph->rangelower) * graph->scale1;
                double y;
                if (logKind)
                {
                    // Log kinds measure height in decades above rangelower2; with 10 at the bottom
                    // and 115 px per decade, y = 120 lands at 270 - 1.079 * 115 ≈ 145.9.
                    y = bottom - (Math.Log10(Module1.osaY[i]) - Math.Log10(graph->rangelower2)) * graph->scale2;
                }
                else
                {
                    y = bottom - (Module1.osaY[i] - graph->rangelower2) * graph->scale2;
                }
                // Linear-two puts both series on the left scale, while dual axis draws the second
                // series against rangelower3 and scale3; Measure's last argument picks which
                // series a point belongs to.
                if (graphKind == KIND_LINEAR_TWO)
                {
                    Module1.Measure(g, x, y, 0);
                    Module1.Measure(g, x, bottom - (Module1.osaY2[i] - graph->rangelower2) * graph->scale2, 1);
                }
                else if (graphKind == KIND_DUAL_AXIS)
                {
                    Module1.Measure(g, x, y, 0);
                    Module1.Measure(g, x, bottom - (Module1.osaY2[i] - graph->rangelower3) * graph->scale3, 1);
                }
                else
                {
                    Module1.Measure(g, x, y);
                }
            }
        }

        /// <summary>
        /// handle is set to null after closing, so a second close event cannot close the device
        /// twice.
        /// </summary>
        internal void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (handle != null)
            {
                Module1.FT_Close(handle);
                handle = null;
            }
            Module1.destroyData(graph);
        }
    }
}
