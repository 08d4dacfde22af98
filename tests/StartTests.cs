/*
 * Feeds typed lines to the start console and checks its captured output for unknown-handler
 * errors, login account details, the options version label and the quality level change.
 */
using Xunit;

public class StartTests : Scene
{
    [Fact]
    public void TypedLinesRunHandlersAndShowWhatChanged()
    {
        // A name with no matching handler is reported instead of run.
        start.Execute("Nothing");
        Assert.Contains("unknown handler Nothing", output.ToString());

        start.Execute("LOGIN");
        Assert.Contains("~ account:", output.ToString());

        start.Execute("Options");
        Assert.Contains("Setting_txt_Version.text = Version 1.0.0", output.ToString());

        start.Execute("SetGraphicQuality Resolution_Low");
        Assert.Contains("~ quality level: 2 -> 0", output.ToString());
    }
}
