/*
 * Checks each Module1 graph routine on a 600 x 300 box against exact stored numbers, then the
 * helpers they rely on: decimal orders, padded bounds and two-digit rounding. The plot area runs
 * from x 60 to 580 and from y 40 to 270. The x scale is therefore 520 px over the gridded span,
 * and the y scale 230 px over it. Each graph lives on the stack and is passed to the routines by
 * address.
 */
using Xunit;

/// <summary>
/// Each Calculate* kind on a 600 x 300 box, checked against the worked examples in src/graph.cs,
/// then the rules they rest on.
/// </summary>
public unsafe class GraphTests
{
    static readonly double[] X = { 1000, 2000, 3000, 4000, 5000 };
    static readonly double[] Y = { 10, 50, 120, 200, 250 };

    static graphComplex NewGraph()
    {
        graphComplex graph = new graphComplex();
        Module1.initializeGraph(&graph, 600, 300);
        return graph;
    }

    /// <summary>
    /// Lines are compared exactly, while labels are compared to nine decimal places.
    /// </summary>
    static void AssertLine(double* line, double x1, double y1, double x2, double y2)
    {
        Assert.Equal(new[] { x1, y1, x2, y2 }, new[] { line[0], line[1], line[2], line[3] });
    }

    static void AssertDesc(double* desc, double value, double x, double y)
    {
        Assert.Equal(value, desc[0], 9);
        Assert.Equal(x, desc[1], 9);
        Assert.Equal(y, desc[2], 9);
    }

    [Fact]
    public void Linear_stores_bounds_axes_grid_and_labels()
    {
        graphComplex graph = NewGraph();
        fixed (double* x = X, y = Y)
        {
            Module1.CalculateGraph(&graph, x, y, 5);
        }
        Assert.Equal(1, graph.graph_refresh);
        Assert.Equal(900, graph.rangelower);
        Assert.Equal(5100, graph.rangeupper);
        // 900..5100 needs 11 steps of 400, a span of 4400, so the last vertical line lands exactly
        // on x 580.
        Assert.Equal(400, graph.step1);
        Assert.Equal(11, graph.grid_v_count);
        Assert.Equal(0, graph.rangelower2);
        // y 10..250 gives 9 intervals of 30 from 0 up to 270.
        Assert.Equal(30, graph.step2);
        Assert.Equal(9, graph.grid_h_count);
        AssertLine(graph.axes, 60, 270, 580, 270);
        AssertLine(graph.axes + 4, 60, 40, 60, 270);
        double scaleX = 520.0 / 4400;
        AssertLine(graph.grid_v + 11 * 4, 4400 * scaleX + 60, 40, 4400 * scaleX + 60, 270);
        // x labels sit 10 px left of their grid line and 10 px below the x axis, at 280.
        AssertDesc(graph.desc_x + 1 * 3, 1300, 400 * scaleX + 50, 280);
        AssertLine(graph.grid_h + 9 * 4, 60, 270, 580, 270);
        AssertDesc(graph.desc_y, 270, 10, 40 * 0.8333333333333334);
        AssertDesc(graph.desc_y + 9 * 3, 0, 10, 230 + 40 * 0.8333333333333334);
    }

    [Fact]
    public void Linear_gives_a_flat_series_and_a_single_point_a_grid()
    {
        graphComplex graph = NewGraph();
        double[] flat = { 5, 5, 5, 5, 5 };
        fixed (double* x = X, y = flat)
        {
            Module1.CalculateGraph(&graph, x, y, 5);
            // A zero y range still gives a step of 0.1 over 2 intervals, and a single point gives
            // the same step in x.
            Assert.Equal(0.1, graph.step2, 12);
            Assert.Equal(2, graph.grid_h_count);
            Module1.CalculateGraph(&graph, x, y, 1);
        }
        Assert.Equal(0.1, graph.step1, 12);
        Assert.InRange(graph.grid_v_count, 2, 3);
    }

    [Fact]
    public void Linear_two_series_share_one_scale_over_both()
    {
        graphComplex graph = NewGraph();
        double[] y2 = { 5, 400, 300, 20, 30 };
        fixed (double* x = X, y = Y, second = y2)
        {
            Module1.CalculateGraph(&graph, x, y, second, 5);
        }
        // Bounds span both series, 5..400, and pad to -10..410.
        Assert.Equal(5, graph.ymin);
        Assert.Equal(400, graph.ymax);
        Assert.Equal(-10, graph.rangelower2);
        Assert.Equal(410, graph.rangeupper2);
        // The step is 40 from -10, so the top label is grid_h_count * 40 - 10.
        AssertDesc(graph.desc_y, graph.grid_h_count * 40 - 10, 10, 40 * 0.8333333333333334);
    }

    [Fact]
    public void Log_spans_whole_decades_with_top_label_at_grid_h_count()
    {
        graphComplex graph = NewGraph();
        double[] y = { 0.03, 0.5, 7, 90, 250 };
        fixed (double* x = X, py = y)
        {
            Module1.CalculateLogGraph(&graph, x, py, 5);
        }
        // 0.03..250 widens to the whole decades 0.01..1000: five decades over 230 px give 46 px
        // each, over 20 intervals.
        Assert.Equal(0.01, graph.rangelower2, 12);
        Assert.Equal(1000, graph.rangeupper2, 9);
        Assert.Equal(20, graph.grid_h_count);
        Assert.Equal(20, graph.desc_y_count);
        Assert.Equal(46, graph.scale2, 9);
        AssertLine(graph.grid_h, 60, 270, 580, 270);
        // Labels sit 10 px above their position: 0.02 is at 270 - 46 * log10(2) - 10, and the top
        // label at index 20 is at 40 - 10.
        AssertDesc(graph.desc_y + 1 * 3, 0.02, 10, 270 - 46 * System.Math.Log10(2) - 10);
        AssertDesc(graph.desc_y + 20 * 3, 1000, 10, 30);
    }

    [Fact]
    public void Log_with_marker_stores_the_marker_line()
    {
        graphComplex graph = NewGraph();
        double[] y = { 0.03, 0.5, 7, 90, 250 };
        fixed (double* x = X, py = y)
        {
            Module1.CalculateLogGraph(&graph, x, py, 5, 2000);
        }
        Assert.Equal(20, graph.grid_h_count);
        // The marker is a vertical line at x = 2000 mapped with the same scale as the points,
        // spanning the plot height.
        double markerX = (2000 - 900) * graph.scale1 + 60;
        AssertLine(graph.marker, markerX, 40, markerX, 270);
        AssertDesc(graph.desc_y + 20 * 3, 1000, 10, 30);
    }

    [Fact]
    public void Clamped_log_starts_at_a_thousandth()
    {
        graphComplex graph = NewGraph();
        double[] y = { 0.5, 1, 7, 90, 250 };
        fixed (double* x = X, py = y)
        {
            Module1.CalculateClampedLogGraph(&graph, x, py, 5);
        }
        // The scale is forced down to 0.001 even though the data starts at 0.5: six decades up to
        // 1000 give 24 intervals, and the bottom label sits at 270 - 10.
        Assert.Equal(0.001, graph.rangelower2, 12);
        Assert.Equal(24, graph.grid_h_count);
        AssertDesc(graph.desc_y, 0.001, 10, 260);
    }

    [Fact]
    public void From_zero_keeps_the_data_above_the_lower_bound()
    {
        graphComplex graph = NewGraph();
        fixed (double* x = X, y = Y)
        {
            Module1.CalculateGraphFromZero(&graph, x, y, 5);
        }
        Assert.Equal(250, graph.yrange);
        // Without a marker the scale pads below zero, to -10..260.
        Assert.Equal(-10, graph.rangelower2);
        Assert.Equal(260, graph.rangeupper2);
        AssertDesc(graph.desc_y + graph.grid_h_count * 3, -10, 10, 230 + 40 * 0.8333333333333334);
    }

    [Fact]
    public void From_zero_with_marker_labels_the_bottom_zero()
    {
        graphComplex graph = NewGraph();
        fixed (double* x = X, y = Y)
        {
            Module1.CalculateGraphFromZero(&graph, x, y, 5, 3000);
        }
        // With a marker the lower bound is 0, so the bottom label reads 0.
        Assert.Equal(0, graph.rangelower2);
        Assert.Equal(9, graph.grid_h_count);
        AssertDesc(graph.desc_y + 9 * 3, 0, 10, 230 + 40 * 0.8333333333333334);
        double markerX = (3000 - 900) * graph.scale1 + 60;
        AssertLine(graph.marker, markerX, 40, markerX, 270);
    }

    [Fact]
    public void Dual_axis_labels_the_second_series_on_the_right()
    {
        graphComplex graph = NewGraph();
        double[] y2 = { 500, 200, 900, 400, 300 };
        fixed (double* x = X, y = Y, second = y2)
        {
            Module1.CalculateDualAxisGraph(&graph, x, y, second, 5);
        }
        Assert.Equal(3, graph.axes_count);
        // A third, right-hand axis at x 540 carries the second series' labels, 10 px to its right
        // at 550.
        AssertLine(graph.axes + 2 * 4, 540, 40, 540, 270);
        // y2 200..900 pads to 190..910 with step 70; the 9 intervals shared with the left scale
        // give 10 labels, 820 at the top down to 190 at the bottom.
        Assert.Equal(190, graph.rangelower3);
        Assert.Equal(910, graph.rangeupper3);
        Assert.Equal(70, graph.step3);
        Assert.Equal(9, graph.grid_h_count);
        Assert.Equal(10, graph.desc_y2_count);
        AssertDesc(graph.desc_y2, 820, 550, 40 * 0.8333333333333334);
        AssertDesc(graph.desc_y2 + 9 * 3, 190, 550, 230 + 40 * 0.8333333333333334);
    }

    [Fact]
    public void Exponential_and_pow_give_decimal_orders()
    {
        graphComplex graph = NewGraph();
        // The sign is ignored and 0 gives 0; numbers below 1 give negative orders.
        Assert.Equal(3, Module1.CalculateExponential(&graph, 4000));
        Assert.Equal(3, Module1.CalculateExponential(&graph, -4000));
        Assert.Equal(-1, Module1.CalculateExponential(&graph, 0.5));
        Assert.Equal(-2, Module1.CalculateExponential(&graph, 0.05));
        Assert.Equal(0, Module1.CalculateExponential(&graph, 0));
        Assert.Equal(0.001, Module1.pow(10, -3));
        Assert.Equal(1, Module1.pow(10, 0));
        Assert.Equal(1024, Module1.pow(2, 10));
    }

    [Fact]
    public void Boundaries_pad_one_unit_below_and_above()
    {
        graphComplex graph = NewGraph();
        // With 3 the unit is 100: 1234 is cut to 1200 and then lowered one unit to 1100, while
        // 4980 is cut to 4900 and then raised to 5000.
        Assert.Equal(900, Module1.calculateBoundary(&graph, 1000, 3));
        Assert.Equal(1100, Module1.calculateBoundary(&graph, 1234, 3));
        Assert.Equal(5100, Module1.calculateUpperBoundary(&graph, 5000, 3));
        Assert.Equal(5000, Module1.calculateUpperBoundary(&graph, 4980, 3));
    }

    [Fact]
    public void RoundSignificant_keeps_two_digits()
    {
        graphComplex graph = NewGraph();
        // Two significant digits are kept, and negative numbers round by magnitude, so -34.7
        // becomes -35.
        double[] numbers = { 0.0347, 1234, -34.7, -34.2 };
        double[] rounded = { 0.035, 1200, -35, -34 };
        for (int i = 0; i < numbers.Length; i++)
        {
            double number = numbers[i];
            Module1.RoundSignificant(&graph, &number);
            Assert.Equal(rounded[i], number, 12);
        }
    }
}
