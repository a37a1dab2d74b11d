using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace SureShot
{
    public class JobTests
    {
        [Fact]
        public void Start_ShowsTheSplashLinesThenFadesToTheTitle()
        {
            using (var game = new TestGame())
            {
                var splash = game.Screen<SplashScreen>();
                Assert.NotNull(splash);
                object second = TestGame.Field<object>(splash, "secondLine");
                Assert.True(TestGame.Field<bool>(TestGame.Field<object>(splash, "firstLine"), "show"));
                game.Step(60);
                Assert.False(TestGame.Field<bool>(second, "show"));
                game.Step(140);
                Assert.True(TestGame.Field<bool>(second, "show"));
                Assert.Same(splash, game.currentScreen);
                game.StepUntil(() => game.Screen<TitleScreen>() != null);
                Assert.True(game.currentScreen.CurrentScreenState != Screen.ScreenState.Complete);
            }
        }
    }
}
