/*
 * Turns sampled data and a picture box size into pixel geometry for axes, gridlines, tick labels
 * and an optional marker line, stored as unmanaged double buffers inside graphComplex for later
 * drawing. initializeGraph sets the default margins and zero counts. Every Calculate method then
 * calls destroyData to free the previous buffers, finds the data extremes with a MinMax method,
 * derives a decimal order with CalculateExponential and rounds the bounds with calculateBoundary
 * and calculateUpperBoundary. It then picks a grid step, allocates buffers sized from the grid
 * counts, fills them through the Draw helpers and finally sets graph_refresh to 1. Measure and
 * ClearBackgroundGraph paint directly on a Graphics.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

/* Structure describing one graph: its size, scales, axes, gridlines and labels */
[StructLayout(LayoutKind.Sequential)]
public unsafe struct graphComplex
{
    /// <summary>
    /// Specifies graph width
    /// </summary>
    public int width;
    /// <summary>
    /// Specifies height of the graph
    /// </summary>
    public int height;
    /// <summary>
    /// Pixels left out on the left side of the picture box
    /// </summary>
    public int margin_left;
    /// <summary>
    /// Pixels left out on the right side of the picture box
    /// </summary>
    public int margin_right;
    /// <summary>
    /// Pixels left out at the top of the picture box
    /// </summary>
    public int margin_top;
    /// <summary>
    /// Pixels left out at the bottom of the picture box
    /// </summary>
    public int margin_bottom;
    /// <summary>
    /// Half the width and height, set by the sized initializeGraph overload and by resizeLocal; the
    /// Calculate methods here do not read them.
    /// </summary>
    public double center_x;
    public double center_y;
    /// <summary>
    /// Cleared by destroyData and set to 1 by each Calculate method only after every buffer is
    /// filled, so 1 means the counts and buffers belong to the latest calculation.
    /// </summary>
    public sbyte graph_refresh;
    /// <summary>
    /// Each count is the number of entries in its buffer. destroyData frees a buffer only when its
    /// count is above zero, so a count must be zero whenever its pointer holds nothing allocated.
    /// </summary>
    public int axes_count;
    public int grid_h_count;
    public int grid_v_count;
    /// <summary>
    /// Every line takes four doubles, x1, y1, x2, y2, in picture box pixels; grid_h and grid_v are
    /// allocated with count + 1 lines.
    /// </summary>
    public double* axes;
    public double* grid_h;
    public double* grid_v;
    /// <summary>
    /// Allocated only by the overloads that take a middle frequency, released by destroyData and
    /// null while unset.
    /// </summary>
    public double* marker;
    /// <summary>
    /// Every label takes three doubles: the value to print, then its x and y pixel position.
    /// </summary>
    public int desc_x_count;
    public int desc_y_count;
    public int desc_y2_count;
    public double* desc_x;
    public double* desc_y;
    public double* desc_y2;
    /// <summary>
    /// For the X axis, order_h is the decimal exponent of xrange, and xmin and xmax are the first
    /// and last samples. rangelower and rangeupper are the rounded bounds, step1 is the grid
    /// spacing in data units and scale1 is pixels per data unit.
    /// </summary>
    public int order_h;
    public double xmin;
    public double xmax;
    public double rangelower;
    public double rangeupper;
    public double xrange;
    public double step1;
    public double scale1;
    /// <summary>
    /// The same set for the vertical axis. In the logarithmic variants, rangelower2 and rangeupper2
    /// are powers of ten, step2 is not set and scale2 is pixels per decade.
    /// </summary>
    public int order_v;
    public double ymin;
    public double ymax;
    public double rangelower2;
    public double rangeupper2;
    public double yrange;
    public double step2;
    public double scale2;
    /// <summary>
    /// The same set for a second vertical series, filled only by CalculateDualAxisGraph and drawn
    /// against the right-hand axis.
    /// </summary>
    public int order_v2;
    public double ymin2;
    public double ymax2;
    public double rangelower3;
    public double rangeupper3;
    public double yrange2;
    public double step3;
    public double scale3;
}

internal partial class Module1
{
    /// <summary>
    /// Sets counts to zero, the marker to null and margins to their defaults without touching the
    /// other pointers. Run one of the overloads before the first Calculate* so that destroyData
    /// sees zero counts and a null marker and frees nothing uninitialised. The same pointer is
    /// returned so calls can be chained.
    /// </summary>
    internal static unsafe graphComplex* initializeGraph(graphComplex* graph)
    {
        graph->width = 0;
        graph->height = 0;
        graph->axes_count = 0;
        graph->grid_h_count = 0;
        graph->grid_v_count = 0;
        graph->margin_left = 60;
        graph->margin_right = 20;
        graph->margin_top = 40;
        graph->margin_bottom = 30;
        graph->graph_refresh = 0;
        graph->desc_x_count = 0;
        graph->desc_y_count = 0;
        graph->desc_y2_count = 0;
        graph->marker = null;
        return graph;
    }

    /// <summary>
    /// Works like the one-argument overload but also records the size and its centre; for example,
    /// 500 x 300 gives a centre of 250, 150. The Calculate methods lay everything out from width
    /// and height, so these must be set before any of them runs.
    /// </summary>
    internal static unsafe graphComplex* initializeGraph(graphComplex* graph, int graphWidth, int graphHeight)
    {
        graph->width = graphWidth;
        graph->height = graphHeight;
        graph->center_x = graphWidth / 2d;
        graph->center_y = graphHeight / 2d;
        graph->axes_count = 0;
        graph->grid_h_count = 0;
        graph->grid_v_count = 0;
        graph->margin_left = 60;
        graph->margin_right = 20;
        graph->margin_top = 40;
        graph->margin_bottom = 30;
        graph->graph_refresh = 0;
        graph->desc_x_count = 0;
        graph->desc_y_count = 0;
        graph->desc_y2_count = 0;
        graph->marker = null;
        return graph;
    }

    internal static unsafe void destroyGraph(graphComplex* graph)
    {
    }

    /// <summary>
    /// Frees every label, axis, gridline and marker buffer that a Calculate* method allocated, then
    /// zeroes the counts and the marker. Zeroing them means a second call frees nothing twice.
    /// Each Calculate* calls this first, because it relies on the previous counts before they are
    /// overwritten.
    /// </summary>
    internal static unsafe void destroyData(graphComplex* graph)
    {
        graph->graph_refresh = 0;
        if (graph->desc_x_count > 0)
        {
            FreeDoubles(graph->desc_x);
            graph->desc_x_count = 0;
        }
        if (graph->desc_y_count > 0)
        {
            FreeDoubles(graph->desc_y);
            graph->desc_y_count = 0;
        }
        if (graph->desc_y2_count > 0)
        {
            FreeDoubles(graph->desc_y2);
            graph->desc_y2_count = 0;
        }
        if (graph->axes_count > 0)
        {
            FreeDoubles(graph->axes);
            graph->axes_count = 0;
        }
        if (graph->grid_h_count > 0)
        {
            FreeDoubles(graph->grid_h);
            graph->grid_h_count = 0;
        }
        if (graph->grid_v_count > 0)
        {
            FreeDoubles(graph->grid_v);
            graph->grid_v_count = 0;
        }
        if (graph->marker != null)
        {
            FreeDoubles(graph->marker);
            graph->marker = null;
        }
    }

    /// <summary>
    /// Frees and zeroes the buffers of localGraphAttributes with the same checks, in the same
    /// order, as destroyData.
    /// </summary>
    internal static unsafe void destroyDataLocal(graphComplex* graph, graphComplex* localGraphAttributes)
    {
        localGraphAttributes->graph_refresh = 0;
        if (localGraphAttributes->desc_x_count > 0)
        {
            FreeDoubles(localGraphAttributes->desc_x);
            localGraphAttributes->desc_x_count = 0;
        }
        if (localGraphAttributes->desc_y_count > 0)
        {
            FreeDoubles(localGraphAttributes->desc_y);
            localGraphAttributes->desc_y_count = 0;
        }
        if (localGraphAttributes->desc_y2_count > 0)
        {
            FreeDoubles(localGraphAttributes->desc_y2);
            localGraphAttributes->desc_y2_count = 0;
        }
        if (localGraphAttributes->axes_count > 0)
        {
            FreeDoubles(localGraphAttributes->axes);
            localGraphAttributes->axes_count = 0;
        }
        if (localGraphAttributes->grid_h_count > 0)
        {
            FreeDoubles(localGraphAttributes->grid_h);
            localGraphAttributes->grid_h_count = 0;
        }
        if (localGraphAttributes->grid_v_count > 0)
        {
            FreeDoubles(localGraphAttributes->grid_v);
            localGraphAttributes->grid_v_count = 0;
        }
        if (localGraphAttributes->marker != null)
        {
            FreeDoubles(localGraphAttributes->marker);
            localGraphAttributes->marker = null;
        }
    }

    /// <summary>
    /// Resizes the graph.
    /// </summary>
    internal static unsafe void resizeLocal(graphComplex* graph, int graph_width, int graph_height)
    {
        // Only the size and centre change, while the margins and computed lines stay as they were.
        // A Calculate method must run again for the geometry to match the new size.
        graph->width = graph_width;
        graph->height = graph_height;
        graph->center_x = graph_width / 2d;
        graph->center_y = graph_height / 2d;
    }

    /// <summary>
    /// Stores axis line index as x1, y1, x2, y2 at index * 4 of axes.
    /// </summary>
    internal static unsafe void DrawAxes(graphComplex* graph, int index, double x1, double y1, double x2, double y2)
    {
        StoreLine(graph->axes + index * 4, x1, y1, x2, y2);
    }

    /// <summary>
    /// Stores vertical gridline index at index * 4 of grid_v.
    /// </summary>
    internal static unsafe void DrawVerticalGrid(graphComplex* graph, int index, double x1, double y1, double x2, double y2)
    {
        StoreLine(graph->grid_v + index * 4, x1, y1, x2, y2);
    }

    /// <summary>
    /// Stores horizontal gridline index at index * 4 of grid_h.
    /// </summary>
    internal static unsafe void DrawHorizontalGrid(graphComplex* graph, int index, double x1, double y1, double x2, double y2)
    {
        StoreLine(graph->grid_h + index * 4, x1, y1, x2, y2);
    }

    /// <summary>
    /// Stores the marker line in the four doubles of marker.
    /// </summary>
    internal static unsafe void DrawMarker(graphComplex* graph, double x1, double y1, double x2, double y2)
    {
        StoreLine(graph->marker, x1, y1, x2, y2);
    }

    /// <summary>
    /// Stores X label index as value, x, y at index * 3 of desc_x.
    /// </summary>
    internal static unsafe void DrawHorizontalDesc(graphComplex* graph, int index, double value, double x, double y)
    {
        StoreDesc(graph->desc_x + index * 3, value, x, y);
    }

    /// <summary>
    /// Stores Y label index at index * 3 of desc_y.
    /// </summary>
    internal static unsafe void DrawVerticalDesc(graphComplex* graph, int index, double value, double x, double y)
    {
        StoreDesc(graph->desc_y + index * 3, value, x, y);
    }

    /// <summary>
    /// Stores the label of the second series at index * 3 of desc_y2, a buffer that only
    /// CalculateDualAxisGraph allocates.
    /// </summary>
    internal static unsafe void DrawSecondVerticalDesc(graphComplex* graph, int index, double value, double x, double y)
    {
        StoreDesc(graph->desc_y2 + index * 3, value, x, y);
    }

    /// <summary>
    /// Writes without checking bounds, so the caller must pass an index below the number of entries
    /// allocated for that buffer.
    /// </summary>
    private static unsafe void StoreLine(double* line, double x1, double y1, double x2, double y2)
    {
        line[0] = x1;
        line[1] = y1;
        line[2] = x2;
        line[3] = y2;
    }

    private static unsafe void StoreDesc(double* desc, double value, double x, double y)
    {
        desc[0] = value;
        desc[1] = x;
        desc[2] = y;
    }

    internal static unsafe void CalculateGraph(graphComplex* graph, double* horizontalValues, double* verticalValues, int numPoints)
    {
        destroyData(graph);
        // xmin and xmax are taken from the first and last samples rather than found by a scan.
        // horizontalValues is therefore treated as ascending, and numPoints must be at least 1.
        graph->xmin = horizontalValues[0];
        graph->xmax = horizontalValues[numPoints - 1];
        MinMaxOne(graph, verticalValues, numPoints);
        graph->xrange = graph->xmax - graph->xmin;
        graph->yrange = graph->ymax - graph->ymin;
        // For example, an X range of 4000 gives order 3 and a Y range of 0.25 gives order -1.
        graph->order_h = CalculateExponential(graph, graph->xrange);
        graph->order_v = CalculateExponential(graph, graph->yrange);
        // Bounds snap to a tenth of the order, plus one unit of headroom on each side: with order
        // 3, xmin 1234 gives 1100 and xmax 5234 gives 5300.
        graph->rangelower = calculateBoundary(graph, graph->xmin, graph->order_h);
        graph->rangeupper = calculateUpperBoundary(graph, graph->xmax, graph->order_h);
        graph->rangelower2 = calculateBoundary(graph, graph->ymin, graph->order_v);
        graph->rangeupper2 = calculateUpperBoundary(graph, graph->ymax, graph->order_v);
        // The step is the range's leading digit rounded up (at least 1, so a flat series or a
        // single point still gets a step), times one tenth of its order, which gives roughly ten
        // divisions. For example, a range of 4000 gives a step of 400.
        graph->step1 = Math.Max(Math.Ceiling(graph->xrange / Math.Pow(10, graph->order_h)), 1) * Math.Pow(10, graph->order_h - 1);
        graph->step2 = Math.Max(Math.Ceiling(graph->yrange / Math.Pow(10, graph->order_v)), 1) * Math.Pow(10, graph->order_v - 1);

        // Axis 0 runs along the bottom edge of the plot area and axis 1 along its left edge. For
        // 500 x 300 with the default margins they are (60, 270)-(480, 270) and (60, 40)-(60, 270).
        graph->axes_count = 2;
        graph->axes = AllocateDoubles(graph->axes_count * 4);
        DrawAxes(graph, 0, graph->margin_left, graph->height - graph->margin_bottom, graph->width - graph->margin_right, graph->height - graph->margin_bottom);
        DrawAxes(graph, 1, graph->margin_left, graph->margin_top, graph->margin_left, graph->height - graph->margin_bottom);
        // The number of steps needed to cover the rounded range, rounded up: (5300 - 1100) / 400 =
        // 10.5 gives 11 intervals, drawn as 12 lines at indices 0 to 11.
        graph->grid_v_count = (int)Math.Ceiling((graph->rangeupper - graph->rangelower) / graph->step1);
        graph->grid_h_count = (int)Math.Ceiling((graph->rangeupper2 - graph->rangelower2) / graph->step2);
        graph->desc_x_count = graph->grid_v_count + 1;
        graph->desc_y_count = graph->grid_h_count + 1;
        // Buffers hold count + 1 entries because the loops below fill indices 0 through count.
        graph->grid_h = AllocateDoubles((graph->grid_h_count + 1) * 4);
        graph->grid_v = AllocateDoubles((graph->grid_v_count + 1) * 4);
        graph->desc_x = AllocateDoubles(graph->desc_x_count * 3);
        graph->desc_y = AllocateDoubles(graph->desc_y_count * 3);

        // Pixels per X unit, chosen so that grid_v_count steps span the plot width: (500 - 80) /
        // (11 * 400) ≈ 0.0955. A data value v then sits at margin_left + (v - rangelower) *
        // scale1.
        double scaleX = (graph->width - (graph->margin_left + graph->margin_right)) / (graph->grid_v_count * graph->step1);
        graph->scale1 = scaleX; // scaling multiplier for the X-values
        for (int i = 0; i < graph->grid_v_count + 1; i++)
        {
            double x = i * graph->step1 * scaleX;
            DrawVerticalGrid(graph, i, x + graph->margin_left, graph->margin_top, x + graph->margin_left, graph->height - graph->margin_bottom);
            double value = i * graph->step1 + graph->rangelower;
            // With the default margins, labelX is the line's plot offset plus 50, which is 10 px
            // left of the gridline drawn at offset plus 60; labelY is 20 px above the bottom edge.
            double labelX = i * graph->step1 * scaleX + graph->margin_left * 0.8333333333333334;
            double labelY = graph->height - graph->margin_bottom * 0.6666666666666666;
            DrawHorizontalDesc(graph, i, value, labelX, labelY);
        }

        // Pixels per Y unit; index 0 is the top line at margin_top, and each later index moves one
        // step down.
        double scaleY = (graph->height - (graph->margin_top + graph->margin_bottom)) / (graph->grid_h_count * graph->step2);
        graph->scale2 = scaleY; // scaling multiplier for the Y-values
        for (int i = 0; i < graph->grid_h_count + 1; i++)
        {
            double y = i * graph->step2 * scaleY;
            DrawHorizontalGrid(graph, i, graph->margin_left, y + graph->margin_top, graph->width - graph->margin_right, y + graph->margin_top);
            // Labels count down from the top: index 0 shows rangelower2 + grid_h_count * step2,
            // and the last index shows rangelower2.
            double value = graph->grid_h_count * graph->step2 + graph->rangelower2 - i * graph->step2;
            // With the default margins, labels sit 10 px from the left edge, and labelY is y +
            // 33.3, about 7 px above the line drawn at y + 40.
            double labelX = graph->margin_left * 0.16666666666666666;
            double labelY = y + graph->margin_top * 0.8333333333333334;
            DrawVerticalDesc(graph, i, value, labelX, labelY);
        }

        graph->graph_refresh = 1;
    }

    internal static unsafe void CalculateGraph(graphComplex* graph, double* horizontalValues, double* verticalValues1, double* verticalValues2, int numPoints)
    {
        destroyData(graph);
        graph->xmin = horizontalValues[0];
        graph->xmax = horizontalValues[numPoints - 1];
        // Both series are scanned into one shared ymin and ymax, so they share one vertical scale;
        // everything else matches the single-series overload.
        MinMaxOne(graph, verticalValues1, verticalValues2, numPoints);
        graph->xrange = graph->xmax - graph->xmin;
        graph->yrange = graph->ymax - graph->ymin;
        graph->order_h = CalculateExponential(graph, graph->xrange);
        graph->order_v = CalculateExponential(graph, graph->yrange);
        graph->rangelower = calculateBoundary(graph, graph->xmin, graph->order_h);
        graph->rangeupper = calculateUpperBoundary(graph, graph->xmax, graph->order_h);
        graph->rangelower2 = calculateBoundary(graph, graph->ymin, graph->order_v);
        graph->rangeupper2 = calculateUpperBoundary(graph, graph->ymax, graph->order_v);
        graph->step1 = Math.Max(Math.Ceiling(graph->xrange / Math.Pow(10, graph->order_h)), 1) * Math.Pow(10, graph->order_h - 1);
        graph->step2 = Math.Max(Math.Ceiling(graph->yrange / Math.Pow(10, graph->order_v)), 1) * Math.Pow(10, graph->order_v - 1);

        graph->axes_count = 2;
        graph->axes = AllocateDoubles(graph->axes_count * 4);
        DrawAxes(graph, 0, graph->margin_left, graph->height - graph->margin_bottom, graph->width - graph->margin_right, graph->height - graph->margin_bottom);
        DrawAxes(graph, 1, graph->margin_left, graph->margin_top, graph->margin_left, graph->height - graph->margin_bottom);
        graph->grid_v_count = (int)Math.Ceiling((graph->rangeupper - graph->rangelower) / graph->step1);
        graph->grid_h_count = (int)Math.Ceiling((graph->rangeupper2 - graph->rangelower2) / graph->step2);
        graph->desc_x_count = graph->grid_v_count + 1;
        graph->desc_y_count = graph->grid_h_count + 1;
        graph->grid_h = AllocateDoubles((graph->grid_h_count + 1) * 4);
        graph->grid_v = AllocateDoubles((graph->grid_v_count + 1) * 4);
        graph->desc_x = AllocateDoubles(graph->desc_x_count * 3);
        graph->desc_y = AllocateDoubles(graph->desc_y_count * 3);

        double scaleX = (graph->width - (graph->margin_left + graph->margin_right)) / (graph->grid_v_count * graph->step1);
        graph->scale1 = scaleX; // scaling multiplier for the X-values
        for (int i = 0; i < graph->grid_v_count + 1; i++)
        {
            double x = i * graph->step1 * scaleX;
            DrawVerticalGrid(graph, i, x + graph->margin_left, graph->margin_top, x + graph->margin_left, graph->height - graph->margin_bottom);
            double value = i * graph->step1 + graph->rangelower;
            double labelX = i * graph->step1 * scaleX + graph->margin_left * 0.8333333333333334;
            double labelY = graph->height - graph->margin_bottom * 0.6666666666666666;
            DrawHorizontalDesc(graph, i, value, labelX, labelY);
        }

        double scaleY = (graph->height - (graph->margin_top + graph->margin_bottom)) / (graph->grid_h_count * graph->step2);
        graph->scale2 = scaleY; // scaling multiplier for the Y-values
        for (int i = 0; i < graph->grid_h_count + 1; i++)
        {
            double y = i * graph->step2 * scaleY;
            DrawHorizontalGrid(graph, i, graph->margin_left, y + graph->margin_top, graph->width - graph->margin_right, y + graph->margin_top);
            double value = graph->grid_h_count * graph->step2 + graph->rangelower2 - i * graph->step2;
            double labelX = graph->margin_left * 0.16666666666666666;
            double labelY = y + graph->margin_top * 0.8333333333333334;
            DrawVerticalDesc(graph, i, value, labelX, labelY);
        }

        graph->graph_refresh = 1;
    }

    internal static unsafe void CalculateLogGraph(graphComplex* graph, double* horizontalValues, double* verticalValues, int numPoints)
    {
        destroyData(graph);
        graph->xmin = horizontalValues[0];
        graph->xmax = horizontalValues[numPoints - 1];
        MinMaxOne(graph, verticalValues, numPoints);
        graph->xrange = graph->xmax - graph->xmin;
        graph->yrange = graph->ymax - graph->ymin;
        graph->order_h = CalculateExponential(graph, graph->xrange);
        graph->order_v = CalculateExponential(graph, graph->yrange);
        graph->rangelower = calculateBoundary(graph, graph->xmin, graph->order_h);
        graph->rangeupper = calculateUpperBoundary(graph, graph->xmax, graph->order_h);
        // The Y bounds are whole decades around the data: ymin 0.02 gives 10^-2 = 0.01, and ymax
        // 350 gives 10^3 = 1000.
        graph->rangelower2 = pow(10d, CalculateExponential(graph, graph->ymin));
        graph->rangeupper2 = pow(10d, CalculateExponential(graph, graph->ymax) + 1);
        // When both bounds come out equal, the top is raised one decade, so the log span used for
        // scale2 is never zero.
        if (graph->rangeupper2 == graph->rangelower2)
        {
            graph->rangeupper2 = graph->rangeupper2 * 10d;
        }
        graph->step1 = Math.Max(Math.Ceiling(graph->xrange / Math.Pow(10, graph->order_h)), 1) * Math.Pow(10, graph->order_h - 1);

        // The decades of the Y grid come from the same exponents as the bounds; the example gives
        // -2 and 3, so 5 decades.
        int decadeStart = CalculateExponential(graph, graph->ymin);
        int decadeEnd = CalculateExponential(graph, graph->ymax) + 1;
        if (decadeEnd == decadeStart)
        {
            decadeEnd = decadeEnd + 1;
        }
        int decades = decadeEnd - decadeStart;
        // Four lines per decade, at the mantissas 1, 2, 4 and 7.
        int linesPerDecade = 4;

        graph->axes_count = 2;
        graph->axes = AllocateDoubles(graph->axes_count * 4);
        DrawAxes(graph, 0, graph->margin_left, graph->height - graph->margin_bottom, graph->width - graph->margin_right, graph->height - graph->margin_bottom);
        DrawAxes(graph, 1, graph->margin_left, graph->margin_top, graph->margin_left, graph->height - graph->margin_bottom);
        graph->grid_v_count = (int)Math.Ceiling((graph->rangeupper - graph->rangelower) / graph->step1);
        // Four lines per decade, so 20 in the example.
        graph->grid_h_count = linesPerDecade * decades;
        graph->desc_x_count = graph->grid_v_count + 1;
        // desc_y_count counts four labels per decade and leaves out the closing top label, which
        // is written at index desc_y_count. The buffers below are allocated with one extra entry
        // to hold that label and the top gridline.
        graph->desc_y_count = linesPerDecade * decades;
        graph->grid_h = AllocateDoubles((graph->grid_h_count + 1) * 4);
        graph->grid_v = AllocateDoubles((graph->grid_v_count + 1) * 4);
        graph->desc_x = AllocateDoubles(graph->desc_x_count * 3);
        graph->desc_y = AllocateDoubles((graph->desc_y_count + 1) * 3);

        double scaleX = (graph->width - (graph->margin_left + graph->margin_right)) / (graph->grid_v_count * graph->step1);
        graph->scale1 = scaleX; // scaling multiplier for the X-values
        // The X grid and its labels are laid out exactly as in CalculateGraph.
        for (int i = 0; i < graph->grid_v_count + 1; i++)
        {
            double x = i * graph->step1 * scaleX;
            DrawVerticalGrid(graph, i, x + graph->margin_left, graph->margin_top, x + graph->margin_left, graph->height - graph->margin_bottom);
            double value = i * graph->step1 + graph->rangelower;
            double labelX = i * graph->step1 * scaleX + graph->margin_left * 0.8333333333333334;
            double labelY = graph->height - graph->margin_bottom * 0.6666666666666666;
            DrawHorizontalDesc(graph, i, value, labelX, labelY);
        }

        double plotHeight = graph->height - (graph->margin_top + graph->margin_bottom);
        // Pixels per decade: with a plot height of 230 and the example bounds, 230 / (3 - (-2)) =
        // 46.
        graph->scale2 = plotHeight / (Math.Log10(graph->rangeupper2) - Math.Log10(graph->rangelower2)); // scaling multiplier for the Y-values
        double middle = plotHeight / 2d;
        double mantissa = 0d;
        for (int decade = 0; decade < decades; decade++)
        {
            for (int line = 0; line < linesPerDecade; line++)
            {
                switch (line)
                {
                    case 0:
                        mantissa = 1d;
                        break;
                    case 1:
                        mantissa = 2d;
                        break;
                    case 2:
                        mantissa = 4d;
                        break;
                    case 3:
                        mantissa = 7d;
                        break;
                }
                // Distance from the bottom of the plot in pixels, equal to (decade +
                // log10(mantissa)) * plotHeight / decades. Decade 1 with mantissa 2 gives (1 +
                // 0.301) * 46 ≈ 59.8.
                double offset = decade * plotHeight / decades + plotHeight / decades * Math.Log10(mantissa);
                double y = offset + graph->margin_top;
                // Both branches reduce to margin_top + plotHeight - offset, which turns the
                // distance from the bottom into a screen y: 40 + 230 - 59.8 ≈ 210.2.
                if (y < middle)
                {
                    y = 2d * middle - offset + graph->margin_top;
                }
                else
                {
                    y = middle - (offset - middle) + graph->margin_top;
                }
                DrawHorizontalGrid(graph, decade * linesPerDecade + line, graph->margin_left, y, graph->width - graph->margin_right, y);
                // The label is the mantissa times the decade's power of ten, so 2 * 10^(-2 + 1) =
                // 0.2; it is drawn 10 px above its line, at x = 10.
                double value = mantissa * pow(10d, decadeStart + decade);
                DrawVerticalDesc(graph, decade * linesPerDecade + line, value, graph->margin_left * 0.16666666666666666, y - 10d);
            }
        }
        // The closing line at the top edge takes index grid_h_count and is labelled 10^decadeEnd,
        // which is 1000 in the example.
        DrawHorizontalGrid(graph, graph->grid_h_count, graph->margin_left, graph->margin_top, graph->width - graph->margin_right, graph->margin_top);
        DrawVerticalDesc(graph, graph->grid_h_count, pow(10d, decadeEnd), graph->margin_left * 0.16666666666666666, graph->margin_top - 10);
        graph->graph_refresh = 1;
    }

    internal static unsafe void CalculateLogGraph(graphComplex* graph, double* horizontalValues, double* verticalValues, int numPoints, double middleFrequency)
    {
        destroyData(graph);
        graph->xmin = horizontalValues[0];
        graph->xmax = horizontalValues[numPoints - 1];
        MinMaxOne(graph, verticalValues, numPoints);
        graph->xrange = graph->xmax - graph->xmin;
        graph->yrange = graph->ymax - graph->ymin;
        graph->order_h = CalculateExponential(graph, graph->xrange);
        graph->order_v = CalculateExponential(graph, graph->yrange);
        graph->rangelower = calculateBoundary(graph, graph->xmin, graph->order_h);
        graph->rangeupper = calculateUpperBoundary(graph, graph->xmax, graph->order_h);
        graph->rangelower2 = pow(10d, CalculateExponential(graph, graph->ymin));
        graph->rangeupper2 = pow(10d, CalculateExponential(graph, graph->ymax) + 1);
        if (graph->rangeupper2 == graph->rangelower2)
        {
            graph->rangeupper2 = graph->rangeupper2 * 10d;
        }
        graph->step1 = Math.Max(Math.Ceiling(graph->xrange / Math.Pow(10, graph->order_h)), 1) * Math.Pow(10, graph->order_h - 1);

        // Here the decade range comes from the stored bounds, so when the top was raised a decade
        // above, the grid gains that decade as well and stays in step with scale2.
        int decadeStart = CalculateExponential(graph, graph->rangelower2);
        int decadeEnd = CalculateExponential(graph, graph->rangeupper2);
        if (decadeEnd == decadeStart)
        {
            decadeEnd = decadeEnd + 1;
        }
        int decades = decadeEnd - decadeStart;
        int linesPerDecade = 4;

        graph->axes_count = 2;
        graph->axes = AllocateDoubles(graph->axes_count * 4);
        DrawAxes(graph, 0, graph->margin_left, graph->height - graph->margin_bottom, graph->width - graph->margin_right, graph->height - graph->margin_bottom);
        DrawAxes(graph, 1, graph->margin_left, graph->margin_top, graph->margin_left, graph->height - graph->margin_bottom);
        graph->grid_v_count = (int)Math.Ceiling((graph->rangeupper - graph->rangelower) / graph->step1);
        graph->grid_h_count = linesPerDecade * decades;
        graph->desc_x_count = graph->grid_v_count + 1;
        graph->desc_y_count = linesPerDecade * decades;
        graph->grid_h = AllocateDoubles((graph->grid_h_count + 1) * 4);
        graph->grid_v = AllocateDoubles((graph->grid_v_count + 1) * 4);
        graph->desc_x = AllocateDoubles(graph->desc_x_count * 3);
        graph->desc_y = AllocateDoubles((graph->desc_y_count + 1) * 3);

        double scaleX = (graph->width - (graph->margin_left + graph->margin_right)) / (graph->grid_v_count * graph->step1);
        graph->scale1 = scaleX; // scaling multiplier for the X-values
        for (int i = 0; i < graph->grid_v_count + 1; i++)
        {
            double x = i * graph->step1 * scaleX;
            DrawVerticalGrid(graph, i, x + graph->margin_left, graph->margin_top, x + graph->margin_left, graph->height - graph->margin_bottom);
            double value = i * graph->step1 + graph->rangelower;
            double labelX = i * graph->step1 * scaleX + graph->margin_left * 0.8333333333333334;
            double labelY = graph->height - graph->margin_bottom * 0.6666666666666666;
            DrawHorizontalDesc(graph, i, value, labelX, labelY);
        }

        // The marker uses the same mapping as the data: with rangelower 1100 and scale 0.0955, a
        // middleFrequency of 3000 gives (3000 - 1100) * 0.0955 + 60 ≈ 241.5 px.
        double markerX = (middleFrequency - graph->rangelower) * scaleX + graph->margin_left;
        // destroyData freed any earlier marker at the start of this call, so the graph holds a
        // single four-double marker buffer after each call.
        graph->marker = AllocateDoubles(4);
        DrawMarker(graph, markerX, graph->margin_top, markerX, graph->height - graph->margin_bottom);

        double plotHeight = graph->height - (graph->margin_top + graph->margin_bottom);
        graph->scale2 = plotHeight / (Math.Log10(graph->rangeupper2) - Math.Log10(graph->rangelower2)); // scaling multiplier for the Y-values
        double middle = plotHeight / 2d;
        double mantissa = 0d;
        for (int decade = 0; decade < decades; decade++)
        {
            for (int line = 0; line < linesPerDecade; line++)
            {
                switch (line)
                {
                    case 0:
                        mantissa = 1d;
                        break;
                    case 1:
                        mantissa = 2d;
                        break;
                    case 2:
                        mantissa = 4d;
                        break;
                    case 3:
                        mantissa = 7d;
                        break;
                }
                double offset = decade * plotHeight / decades + plotHeight / decades * Math.Log10(mantissa);
                double y = offset + graph->margin_top;
                if (y < middle)
                {
                    y = 2d * middle - offset + graph->margin_top;
                }
                else
                {
                    y = middle - (offset - middle) + graph->margin_top;
                }
                DrawHorizontalGrid(graph, decade * linesPerDecade + line, graph->margin_left, y, graph->width - graph->margin_right, y);
                double value = mantissa * pow(10d, decadeStart + decade);
                DrawVerticalDesc(graph, decade * linesPerDecade + line, value, graph->margin_left * 0.16666666666666666, y - 10d);
            }
        }
        DrawHorizontalGrid(graph, graph->grid_h_count, graph->margin_left, graph->margin_top, graph->width - graph->margin_right, graph->margin_top);
        DrawVerticalDesc(graph, graph->grid_h_count, pow(10d, decadeEnd), graph->margin_left * 0.16666666666666666, graph->margin_top - 10);
        graph->graph_refresh = 1;
    }

    internal static unsafe void CalculateClampedLogGraph(graphComplex* graph, double* horizontalValues, double* verticalValues, int numPoints)
    {
        double threshold = 0.001; // Low limit for the logarithmic scaling
        destroyData(graph);
        graph->xmin = horizontalValues[0];
        graph->xmax = horizontalValues[numPoints - 1];
        MinMaxOne(graph, verticalValues, numPoints);
        // The bottom decade is never above 10^-3. For example, ymin 0.5 becomes 0.001, so with
        // ymax 5 the grid runs from decade -3 to 1, giving 4 decades and 16 lines plus the top
        // one.
        if (graph->ymin > threshold)
        {
            graph->ymin = threshold;
        }
        graph->xrange = graph->xmax - graph->xmin;
        graph->yrange = graph->ymax - graph->ymin;
        graph->order_h = CalculateExponential(graph, graph->xrange);
        graph->order_v = CalculateExponential(graph, graph->yrange);
        graph->rangelower = calculateBoundary(graph, graph->xmin, graph->order_h);
        graph->rangeupper = calculateUpperBoundary(graph, graph->xmax, graph->order_h);
        graph->rangelower2 = pow(10d, CalculateExponential(graph, graph->ymin));
        graph->rangeupper2 = pow(10d, CalculateExponential(graph, graph->ymax) + 1);
        if (graph->rangeupper2 == graph->rangelower2)
        {
            graph->rangeupper2 = graph->rangeupper2 * 10d;
        }
        graph->step1 = Math.Max(Math.Ceiling(graph->xrange / Math.Pow(10, graph->order_h)), 1) * Math.Pow(10, graph->order_h - 1);

        int decadeStart = CalculateExponential(graph, graph->ymin);
        int decadeEnd = CalculateExponential(graph, graph->ymax) + 1;
        if (decadeEnd == decadeStart)
        {
            decadeEnd = decadeEnd + 1;
        }
        int decades = decadeEnd - decadeStart;
        int linesPerDecade = 4;

        graph->axes_count = 2;
        graph->axes = AllocateDoubles(graph->axes_count * 4);
        DrawAxes(graph, 0, graph->margin_left, graph->height - graph->margin_bottom, graph->width - graph->margin_right, graph->height - graph->margin_bottom);
        DrawAxes(graph, 1, graph->margin_left, graph->margin_top, graph->margin_left, graph->height - graph->margin_bottom);
        // From here on, the layout is the same as in CalculateLogGraph.
        graph->grid_v_count = (int)Math.Ceiling((graph->rangeupper - graph->rangelower) / graph->step1);
        graph->grid_h_count = linesPerDecade * decades;
        graph->desc_x_count = graph->grid_v_count + 1;
        graph->desc_y_count = linesPerDecade * decades;
        graph->grid_h = AllocateDoubles((graph->grid_h_count + 1) * 4);
        graph->grid_v = AllocateDoubles((graph->grid_v_count + 1) * 4);
        graph->desc_x = AllocateDoubles(graph->desc_x_count * 3);
        graph->desc_y = AllocateDoubles((graph->desc_y_count + 1) * 3);

        double scaleX = (graph->width - (graph->margin_left + graph->margin_right)) / (graph->grid_v_count * graph->step1);
        graph->scale1 = scaleX; // scaling multiplier for the X-values
        for (int i = 0; i < graph->grid_v_count + 1; i++)
        {
            double x = i * graph->step1 * scaleX;
            DrawVerticalGrid(graph, i, x + graph->margin_left, graph->margin_top, x + graph->margin_left, graph->height - graph->margin_bottom);
            double value = i * graph->step1 + graph->rangelower;
            double labelX = i * graph->step1 * scaleX + graph->margin_left * 0.8333333333333334;
            double labelY = graph->height - graph->margin_bottom * 0.6666666666666666;
            DrawHorizontalDesc(graph, i, value, labelX, labelY);
        }

        double plotHeight = graph->height - (graph->margin_top + graph->margin_bottom);
        graph->scale2 = plotHeight / (Math.Log10(graph->rangeupper2) - Math.Log10(graph->rangelower2)); // scaling multiplier for the Y-values
        double middle = plotHeight / 2d;
        double mantissa = 0d;
        for (int decade = 0; decade < decades; decade++)
        {
            for (int line = 0; line < linesPerDecade; line++)
            {
                switch (line)
                {
                    case 0:
                        mantissa = 1d;
                        break;
                    case 1:
                        mantissa = 2d;
                        break;
                    case 2:
                        mantissa = 4d;
                        break;
                    case 3:
                        mantissa = 7d;
                        break;
                }
                double offset = decade * plotHeight / decades + plotHeight / decades * Math.Log10(mantissa);
                double y = offset + graph->margin_top;
                if (y < middle)
                {
                    y = 2d * middle - offset + graph->margin_top;
                }
                else
                {
                    y = middle - (offset - middle) + graph->margin_top;
                }
                DrawHorizontalGrid(graph, decade * linesPerDecade + line, graph->margin_left, y, graph->width - graph->margin_right, y);
                double value = mantissa * pow(10d, decadeStart + decade);
                DrawVerticalDesc(graph, decade * linesPerDecade + line, value, graph->margin_left * 0.16666666666666666, y - 10d);
            }
        }
        DrawHorizontalGrid(graph, graph->grid_h_count, graph->margin_left, graph->margin_top, graph->width - graph->margin_right, graph->margin_top);
        DrawVerticalDesc(graph, graph->grid_h_count, pow(10d, decadeEnd), graph->margin_left * 0.16666666666666666, graph->margin_top - 10);
        graph->graph_refresh = 1;
    }

    internal static unsafe void CalculateGraphFromZero(graphComplex* graph, double* horizontalValues, double* verticalValues, int numPoints)
    {
        destroyData(graph);
        graph->xmin = horizontalValues[0];
        graph->xmax = horizontalValues[numPoints - 1];
        MinMaxOne(graph, verticalValues, numPoints);
        // The scanned minimum is replaced by 0, so the range and bounds always reach zero. For
        // ymax 73 this gives order 1, step 8, bounds -1 and 74 and 10 intervals, with labels from
        // 79 at the top down to -1.
        graph->ymin = 0d;
        graph->xrange = graph->xmax - graph->xmin;
        graph->yrange = graph->ymax - graph->ymin;
        graph->order_h = CalculateExponential(graph, graph->xrange);
        graph->order_v = CalculateExponential(graph, graph->yrange);
        graph->rangelower = calculateBoundary(graph, graph->xmin, graph->order_h);
        graph->rangeupper = calculateUpperBoundary(graph, graph->xmax, graph->order_h);
        graph->rangelower2 = calculateBoundary(graph, graph->ymin, graph->order_v);
        graph->rangeupper2 = calculateUpperBoundary(graph, graph->ymax, graph->order_v);
        graph->step1 = Math.Max(Math.Ceiling(graph->xrange / Math.Pow(10, graph->order_h)), 1) * Math.Pow(10, graph->order_h - 1);
        graph->step2 = Math.Max(Math.Ceiling(graph->yrange / Math.Pow(10, graph->order_v)), 1) * Math.Pow(10, graph->order_v - 1);

        graph->axes_count = 2;
        graph->axes = AllocateDoubles(graph->axes_count * 4);
        DrawAxes(graph, 0, graph->margin_left, graph->height - graph->margin_bottom, graph->width - graph->margin_right, graph->height - graph->margin_bottom);
        DrawAxes(graph, 1, graph->margin_left, graph->margin_top, graph->margin_left, graph->height - graph->margin_bottom);
        graph->grid_v_count = (int)Math.Ceiling((graph->rangeupper - graph->rangelower) / graph->step1);
        graph->grid_h_count = (int)Math.Ceiling((graph->rangeupper2 - graph->rangelower2) / graph->step2);
        graph->desc_x_count = graph->grid_v_count + 1;
        graph->desc_y_count = graph->grid_h_count + 1;
        graph->grid_h = AllocateDoubles((graph->grid_h_count + 1) * 4);
        graph->grid_v = AllocateDoubles((graph->grid_v_count + 1) * 4);
        graph->desc_x = AllocateDoubles(graph->desc_x_count * 3);
        graph->desc_y = AllocateDoubles(graph->desc_y_count * 3);

        double scaleX = (graph->width - (graph->margin_left + graph->margin_right)) / (graph->grid_v_count * graph->step1);
        graph->scale1 = scaleX; // scaling multiplier for the X-values
        for (int i = 0; i < graph->grid_v_count + 1; i++)
        {
            double x = i * graph->step1 * scaleX;
            DrawVerticalGrid(graph, i, x + graph->margin_left, graph->margin_top, x + graph->margin_left, graph->height - graph->margin_bottom);
            double value = i * graph->step1 + graph->rangelower;
            double labelX = i * graph->step1 * scaleX + graph->margin_left * 0.8333333333333334;
            double labelY = graph->height - graph->margin_bottom * 0.6666666666666666;
            DrawHorizontalDesc(graph, i, value, labelX, labelY);
        }

        double scaleY = (graph->height - (graph->margin_top + graph->margin_bottom)) / (graph->grid_h_count * graph->step2);
        graph->scale2 = scaleY; // scaling multiplier for the Y-values
        for (int i = 0; i < graph->grid_h_count + 1; i++)
        {
            double y = i * graph->step2 * scaleY;
            DrawHorizontalGrid(graph, i, graph->margin_left, y + graph->margin_top, graph->width - graph->margin_right, y + graph->margin_top);
            double value = graph->grid_h_count * graph->step2 + graph->rangelower2 - i * graph->step2;
            double labelX = graph->margin_left * 0.16666666666666666;
            double labelY = y + graph->margin_top * 0.8333333333333334;
            DrawVerticalDesc(graph, i, value, labelX, labelY);
        }

        graph->graph_refresh = 1;
    }

    internal static unsafe void CalculateGraphFromZero(graphComplex* graph, double* horizontalValues, double* verticalValues, int numPoints, double middleFrequency)
    {
        destroyData(graph);
        graph->xmin = horizontalValues[0];
        graph->xmax = horizontalValues[numPoints - 1];
        // This overload keeps the scanned ymin for yrange and order_v, and pins the lower bound
        // itself to 0 below instead.
        MinMaxOne(graph, verticalValues, numPoints);
        graph->xrange = graph->xmax - graph->xmin;
        graph->yrange = graph->ymax - graph->ymin;
        graph->order_h = CalculateExponential(graph, graph->xrange);
        graph->order_v = CalculateExponential(graph, graph->yrange);
        graph->rangelower = calculateBoundary(graph, graph->xmin, graph->order_h);
        graph->rangeupper = calculateUpperBoundary(graph, graph->xmax, graph->order_h);
        // With ymin 20 and ymax 73, the range is 53, the step 6, the upper bound 74 and the count
        // 13 intervals, so the labels run from 78 at the top down to exactly 0.
        graph->rangelower2 = 0d;
        graph->rangeupper2 = calculateUpperBoundary(graph, graph->ymax, graph->order_v);
        graph->step1 = Math.Max(Math.Ceiling(graph->xrange / Math.Pow(10, graph->order_h)), 1) * Math.Pow(10, graph->order_h - 1);
        graph->step2 = Math.Max(Math.Ceiling(graph->yrange / Math.Pow(10, graph->order_v)), 1) * Math.Pow(10, graph->order_v - 1);

        graph->axes_count = 2;
        graph->axes = AllocateDoubles(graph->axes_count * 4);
        DrawAxes(graph, 0, graph->margin_left, graph->height - graph->margin_bottom, graph->width - graph->margin_right, graph->height - graph->margin_bottom);
        DrawAxes(graph, 1, graph->margin_left, graph->margin_top, graph->margin_left, graph->height - graph->margin_bottom);
        graph->grid_v_count = (int)Math.Ceiling((graph->rangeupper - graph->rangelower) / graph->step1);
        graph->grid_h_count = (int)Math.Ceiling((graph->rangeupper2 - graph->rangelower2) / graph->step2);
        graph->desc_x_count = graph->grid_v_count + 1;
        graph->desc_y_count = graph->grid_h_count + 1;
        graph->grid_h = AllocateDoubles((graph->grid_h_count + 1) * 4);
        graph->grid_v = AllocateDoubles((graph->grid_v_count + 1) * 4);
        graph->desc_x = AllocateDoubles(graph->desc_x_count * 3);
        graph->desc_y = AllocateDoubles(graph->desc_y_count * 3);

        double scaleX = (graph->width - (graph->margin_left + graph->margin_right)) / (graph->grid_v_count * graph->step1);
        graph->scale1 = scaleX; // scaling multiplier for the X-values
        for (int i = 0; i < graph->grid_v_count + 1; i++)
        {
            double x = i * graph->step1 * scaleX;
            DrawVerticalGrid(graph, i, x + graph->margin_left, graph->margin_top, x + graph->margin_left, graph->height - graph->margin_bottom);
            double value = i * graph->step1 + graph->rangelower;
            double labelX = i * graph->step1 * scaleX + graph->margin_left * 0.8333333333333334;
            double labelY = graph->height - graph->margin_bottom * 0.6666666666666666;
            DrawHorizontalDesc(graph, i, value, labelX, labelY);
        }

        // The marker is placed the same way as in the logarithmic overload with a middle
        // frequency.
        double markerX = (middleFrequency - graph->rangelower) * scaleX + graph->margin_left;
        graph->marker = AllocateDoubles(4);
        DrawMarker(graph, markerX, graph->margin_top, markerX, graph->height - graph->margin_bottom);

        double scaleY = (graph->height - (graph->margin_top + graph->margin_bottom)) / (graph->grid_h_count * graph->step2);
        graph->scale2 = scaleY; // scaling multiplier for the Y-values
        for (int i = 0; i < graph->grid_h_count + 1; i++)
        {
            double y = i * graph->step2 * scaleY;
            DrawHorizontalGrid(graph, i, graph->margin_left, y + graph->margin_top, graph->width - graph->margin_right, y + graph->margin_top);
            double value = graph->grid_h_count * graph->step2 + graph->rangelower2 - i * graph->step2;
            double labelX = graph->margin_left * 0.16666666666666666;
            double labelY = y + graph->margin_top * 0.8333333333333334;
            DrawVerticalDesc(graph, i, value, labelX, labelY);
        }

        graph->graph_refresh = 1;
    }

    internal static unsafe void CalculateDualAxisGraph(graphComplex* graph, double* horizontalValues, double* verticalValues1, double* verticalValues2, int numPoints)
    {
        destroyData(graph);
        // Widens the right margin to make room for the second series' labels; it stays at 60 for
        // later calls until initializeGraph resets it.
        graph->margin_right = 60;
        graph->xmin = horizontalValues[0];
        graph->xmax = horizontalValues[numPoints - 1];
        // Unlike the two-array MinMaxOne, this keeps each series' own extremes, so each series
        // gets its own bounds, order and step.
        MinMaxTwo(graph, verticalValues1, verticalValues2, numPoints);
        graph->xrange = graph->xmax - graph->xmin;
        graph->yrange = graph->ymax - graph->ymin;
        graph->yrange2 = graph->ymax2 - graph->ymin2;
        graph->order_h = CalculateExponential(graph, graph->xrange);
        graph->order_v = CalculateExponential(graph, graph->yrange);
        graph->order_v2 = CalculateExponential(graph, graph->yrange2);
        graph->rangelower = calculateBoundary(graph, graph->xmin, graph->order_h);
        graph->rangeupper = calculateUpperBoundary(graph, graph->xmax, graph->order_h);
        graph->rangelower2 = calculateBoundary(graph, graph->ymin, graph->order_v);
        graph->rangeupper2 = calculateUpperBoundary(graph, graph->ymax, graph->order_v);
        graph->rangelower3 = calculateBoundary(graph, graph->ymin2, graph->order_v2);
        graph->rangeupper3 = calculateUpperBoundary(graph, graph->ymax2, graph->order_v2);
        graph->step1 = Math.Max(Math.Ceiling(graph->xrange / Math.Pow(10, graph->order_h)), 1) * Math.Pow(10, graph->order_h - 1);
        graph->step2 = Math.Max(Math.Ceiling(graph->yrange / Math.Pow(10, graph->order_v)), 1) * Math.Pow(10, graph->order_v - 1);
        graph->step3 = Math.Max(Math.Ceiling(graph->yrange2 / Math.Pow(10, graph->order_v2)), 1) * Math.Pow(10, graph->order_v2 - 1);

        graph->axes_count = 3;
        graph->axes = AllocateDoubles(graph->axes_count * 4);
        DrawAxes(graph, 0, graph->margin_left, graph->height - graph->margin_bottom, graph->width - graph->margin_right, graph->height - graph->margin_bottom);
        DrawAxes(graph, 1, graph->margin_left, graph->margin_top, graph->margin_left, graph->height - graph->margin_bottom);
        // Axis 2 runs down the right edge of the plot area for the second series.
        DrawAxes(graph, 2, graph->width - graph->margin_right, graph->margin_top, graph->width - graph->margin_right, graph->height - graph->margin_bottom);
        // The gridline count comes from the first series only. The second series is stretched over
        // the same lines by its own scale below, so one set of horizontal lines serves both.
        graph->grid_h_count = (int)Math.Ceiling((graph->rangeupper2 - graph->rangelower2) / graph->step2);
        graph->grid_v_count = (int)Math.Ceiling((graph->rangeupper - graph->rangelower) / graph->step1);
        graph->desc_x_count = graph->grid_v_count + 1;
        graph->desc_y_count = graph->grid_h_count + 1;
        // The right-hand labels share the left labels' count and y positions, one per horizontal
        // gridline.
        graph->desc_y2_count = graph->grid_h_count + 1;
        graph->grid_h = AllocateDoubles((graph->grid_h_count + 1) * 4);
        graph->grid_v = AllocateDoubles((graph->grid_v_count + 1) * 4);
        graph->desc_x = AllocateDoubles(graph->desc_x_count * 3);
        graph->desc_y = AllocateDoubles(graph->desc_y_count * 3);
        graph->desc_y2 = AllocateDoubles(graph->desc_y2_count * 3);

        double scaleX = (graph->width - (graph->margin_left + graph->margin_right)) / (graph->grid_v_count * graph->step1);
        graph->scale1 = scaleX; // scaling multiplier for the X-values
        for (int i = 0; i < graph->grid_v_count + 1; i++)
        {
            double x = i * graph->step1 * scaleX;
            DrawVerticalGrid(graph, i, x + graph->margin_left, graph->margin_top, x + graph->margin_left, graph->height - graph->margin_bottom);
            double value = i * graph->step1 + graph->rangelower;
            double labelX = i * graph->step1 * scaleX + graph->margin_left * 0.8333333333333334;
            double labelY = graph->height - graph->margin_bottom * 0.6666666666666666;
            DrawHorizontalDesc(graph, i, value, labelX, labelY);
        }

        double scaleY = (graph->height - (graph->margin_top + graph->margin_bottom)) / (graph->grid_h_count * graph->step2);
        // Pixels per unit of the second series over the same number of intervals: with 10
        // intervals, step3 0.5 and a plot height of 230, the result is 230 / 5 = 46.
        double scaleY2 = (graph->height - (graph->margin_top + graph->margin_bottom)) / (graph->grid_h_count * graph->step3);
        graph->scale2 = scaleY; // scaling multiplier for the Y-values
        graph->scale3 = scaleY2; // scaling multiplier for the second Y-values
        for (int i = 0; i < graph->grid_h_count + 1; i++)
        {
            double y = i * graph->step2 * scaleY;
            DrawHorizontalGrid(graph, i, graph->margin_left, y + graph->margin_top, graph->width - graph->margin_right, y + graph->margin_top);
            double value = graph->grid_h_count * graph->step2 + graph->rangelower2 - i * graph->step2;
            double labelX = graph->margin_left * 0.16666666666666666;
            double labelY = y + graph->margin_top * 0.8333333333333334;
            DrawVerticalDesc(graph, i, value, labelX, labelY);
            // Right-hand labels count down from rangelower3 + grid_h_count * step3. With the
            // widened margin they sit 50 px in from the right edge of the picture box.
            double value2 = graph->grid_h_count * graph->step3 + graph->rangelower3 - i * graph->step3;
            labelX = graph->width - graph->margin_right * 0.8333333333333334;
            labelY = y + graph->margin_top * 0.8333333333333334;
            DrawSecondVerticalDesc(graph, i, value2, labelX, labelY);
        }

        graph->graph_refresh = 1;
    }

    /// <summary>
    /// Draws a filled blue dot, 6 px across, centred on x, y.
    /// </summary>
    internal static void Measure(Graphics g, double x, double y)
    {
        SolidBrush brush = new SolidBrush(Color.Blue);
        RectangleF ellipse = new RectangleF((float)(x - 3d), (float)(y - 3d), 6f, 6f);
        g.FillEllipse(brush, ellipse);
        brush.Dispose();
    }

    /// <summary>
    /// A color of 0 selects dark red, and any other value selects dark blue; both brushes are
    /// created and disposed on every call.
    /// </summary>
    internal static void Measure(Graphics g, double x, double y, int color)
    {
        SolidBrush brush1 = new SolidBrush(Color.DarkRed);
        SolidBrush brush2 = new SolidBrush(Color.DarkBlue);
        RectangleF ellipse = new RectangleF((float)(x - 3d), (float)(y - 3d), 6f, 6f);
        if (color == 0)
        {
            g.FillEllipse(brush1, ellipse);
        }
        else
        {
            g.FillEllipse(brush2, ellipse);
        }
        brush1.Dispose();
        brush2.Dispose();
    }

    /// <summary>
    /// Rounds *number in place to two significant digits. order is derived from
    /// CalculateExponential so that the value is scaled to two digits before the point: 345 has
    /// exponent 2, order -1 and scales to 34.5, while 0.0345 has exponent -2, order 3 and also
    /// scales to 34.5.
    /// </summary>
    internal static unsafe void RoundSignificant(graphComplex* graph, double* number)
    {
        int digit;
        int order = CalculateExponential(graph, *number);
        order = order * -1 + 1;
        *number = *number * pow(10d, order);
        // This is the first digit after the point; C# % keeps the dividend's sign, so for negative
        // values it runs from 0 to -9. Here 34.5 gives 5 and rounds up to 35, which scales back to
        // 350 or 0.035; -34.5 gives -5, rounds down to -35 and scales back to -350.
        digit = (int)(*number * 10d) % 10;
        // Selects whether to round up or down
        if (digit >= 0)
        {
            if (digit >= 5)
            {
                *number = Math.Ceiling(*number);
            }
            else
            {
                *number = Math.Floor(*number);
            }
        }
        else if (digit <= -5)
        {
            *number = Math.Floor(*number);
        }
        else
        {
            *number = Math.Ceiling(*number);
        }
        *number = *number / pow(10d, order);
    }

    /// <summary>
    /// Both extremes are seeded from field[0], so field must hold at least one value. A value below
    /// min cannot also lie above max, which is why an else branch is enough.
    /// </summary>
    internal static unsafe void MinMaxOne(graphComplex* graph, double* field, int pocet_hodnot)
    {
        double min = field[0];
        double max = field[0];
        for (int j = 0; j < pocet_hodnot; j++)
        {
            if (min > field[j])
            {
                min = field[j];
            }
            else if (max < field[j])
            {
                max = field[j];
            }
        }
        graph->ymin = min;
        graph->ymax = max;
    }

    /// <summary>
    /// Scans both series into one shared ymin and ymax, seeded from field1[0]; both arrays must
    /// hold pocet_hodnot values.
    /// </summary>
    internal static unsafe void MinMaxOne(graphComplex* graph, double* field1, double* field2, int pocet_hodnot)
    {
        double min = field1[0];
        double max = field1[0];
        for (int j = 0; j < pocet_hodnot; j++)
        {
            if (min > field1[j])
            {
                min = field1[j];
            }
            else if (max < field1[j])
            {
                max = field1[j];
            }

            if (min > field2[j])
            {
                min = field2[j];
            }
            else if (max < field2[j])
            {
                max = field2[j];
            }
        }
        graph->ymin = min;
        graph->ymax = max;
    }

    /// <summary>
    /// Tracks each series' extremes separately, into ymin and ymax and into ymin2 and ymax2, each
    /// pair seeded from its own first element.
    /// </summary>
    internal static unsafe void MinMaxTwo(graphComplex* graph, double* field1, double* field2, int pocet_hodnot)
    {
        double min, max, min2, max2;
        int i;
        min = field1[0];
        max = field1[0];
        min2 = field2[0];
        max2 = field2[0];
        for (i = 0; i < pocet_hodnot; i += 1)
        {
            if (min > field1[i])
            {
                min = field1[i];
            }
            else if (max < field1[i])
            {
                max = field1[i];
            }
            if (min2 > field2[i])
            {
                min2 = field2[i];
            }
            else if (max2 < field2[i])
            {
                max2 = field2[i];
            }
        }
        graph->ymin = min;
        graph->ymax = max;
        graph->ymin2 = min2;
        graph->ymax2 = max2;
    }

    /// <summary>
    /// Returns the floor of log10 of the magnitude by repeated division or multiplication, ignoring
    /// the sign of the input: 4000 gives 3, 1 gives 0, 0.5 gives -1 and 0.0345 gives -2.
    /// </summary>
    internal static unsafe int CalculateExponential(graphComplex* graph, double rozsah)
    {
        int counter;
        rozsah = Math.Abs(rozsah);
        counter = 0;
        if (rozsah >= 1)
        {
            while (rozsah / 10 >= 1)
            {
                rozsah = rozsah / 10;
                counter = counter + 1;
            }
            return counter;
        }
        else if (rozsah == 0)
        {
            // Zero returns 0 directly, because the multiplying loop below would never end on it: 0
            // stays below 0.1 however often it is multiplied.
            return 0;
        }
        else
        {
            while (rozsah / 10 < 0.1)
            {
                rozsah = rozsah * 10;
                counter = counter - 1;
            }
            return counter;
        }
    }

    /// <summary>
    /// Rounds down to a multiple of 10^(rad - 1), then subtracts one more such unit: with rad 3,
    /// 1234 and 1200 both give 1100, and -1234 gives -1400.
    /// </summary>
    internal static unsafe double calculateBoundary(graphComplex* graph, double min, int rad)
    {
        rad = rad - 1;
        return Math.Floor(min / pow(10d, rad)) * pow(10d, rad) - pow(10d, rad);
    }

    /// <summary>
    /// Rounds down to a multiple of 10^(rad - 1), then adds one unit: with rad 3, 5234 and 5200
    /// both give 5300.
    /// </summary>
    internal static unsafe double calculateUpperBoundary(graphComplex* graph, double max, int rad)
    {
        rad = rad - 1;
        return Math.Floor(max / pow(10d, rad)) * pow(10d, rad) + pow(10d, rad);
    }

    /// <summary>
    /// Fills the whole area white and frames it with a 3 px black pen on a rectangle inset by one
    /// pixel and shrunk by three. It then flushes so that the pending drawing is carried out at
    /// once.
    /// </summary>
    internal static void ClearBackgroundGraph(Graphics g, int width, int height)
    {
        SolidBrush clearBrush = new SolidBrush(Color.White);
        Pen clearPen = new Pen(Color.Black, 3);
        Rectangle clearBorder = new Rectangle(0, 0, width, height);
        Rectangle clearInnerBorder = new Rectangle(1, 1, width - 3, height - 3);
        g.FillRectangle(clearBrush, clearBorder);
        g.DrawRectangle(clearPen, clearInnerBorder);
        clearBrush.Dispose();
        clearPen.Dispose();
        g.Flush();
    }
}
