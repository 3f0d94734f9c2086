using Microsoft.Xna.Framework.Input;
using Xunit;

namespace PinkyVsBlocks.Tests
{
    public class GameJobTests
    {
        [Fact]
        public void BootShowsTheLanguageMenuAndSpaceOpensTheTrialMainMenu()
        {
            using (PinkyvsBlocks game = Harness.StartGame())
            {
                Assert.Equal("langselect", game.CurrentMenuName);
                Harness.Press(game, Keys.Space);
                Assert.True(game.Menus["mainmenu"].Items.ContainsKey("buy"));
            }
        }
    }
}
