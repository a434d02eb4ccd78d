using HabitTrack.Desktop.Utils;
using Xunit;

public class SmokeTests
{
    [Fact]
    public void ReadsConfig() => Assert.Equal("http://localhost:8765", Config.ApiBaseUrl);
}
