using BansheeGz.BGDatabase.Editor;
using Xunit;

namespace BGDatabase.Tests
{
    public class PlasticScmTests
    {
        [Fact]
        public void StateLogKeepsLinesInOrderUntilCleared()
        {
            var log = new BGPlasticSCMStateLog();
            log.AddLog("cm version");
            log.AddLog("cm status");
            Assert.Equal("cm version" + System.Environment.NewLine + "cm status" + System.Environment.NewLine, log.Log);
            log.Clear();
            Assert.Equal("", log.Log);
        }
    }
}
