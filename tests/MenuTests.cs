using Xunit;

namespace Tests
{
    public class MenuTests : GameTest
    {
        [Fact]
        public void TypingTheMenuWordsSwitchesTheMenuScreens()
        {
            Assert.True(WaitUntil(() => Shows("start")));
            Assert.False(Shows("play"));
            Type("start");
            Assert.True(WaitUntil(() => Shows("play") && !Shows("start")));
            Wait(1);
            Type("settings");
            Assert.True(WaitUntil(() => !Shows("play")));
        }
    }
}
