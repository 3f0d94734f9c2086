using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace ZalriRel
{
    /// <summary>
    /// Static class containing few PlayerIndex extension methods.
    /// </summary>
    public static class PlayerIndexExtensions
    {
        /// <summary>
        ///判断player是否可以购买游戏（Can the given player buy the game?）
        /// </summary>
        public static bool CanBuyGame(this PlayerIndex player)
        {
            // Guests and players not signed in return false; purchase also needs a Live sign-in
            // and the purchase privilege.
            SignedInGamer gamer = Gamer.SignedInGamers[player];

            return ((gamer != null) &&
                    (gamer.IsSignedInToLive) &&
                    (gamer.Privileges.AllowPurchaseContent));
        }
        /// <summary>
        ///判断是否为Guest（Returns TRUE if the given player is currently signed in as a guest.）
        /// </summary>
        public static bool IsGuest(this PlayerIndex player)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[player];

            return ((gamer != null) &&
                    (gamer.IsGuest));
        }
        /// <summary>
        /// 如果player尚可购买游戏时显示购买界面，否则显示登陆界面（Does the right thing when the local player asks to buy this game.）
        /// </summary>
        public static void BuyGame(this PlayerIndex player)
        {
            if (player.CanBuyGame())
            {
                Guide.ShowMarketplace(player);
            }
            else
            {//显示登陆界面（账号登陆时，允许购买内容）
                // Opens the sign-in for one pane with online accounts only, so that after sign-in
                // the player may buy.
                Guide.ShowSignIn(1, true);
            }
        }
        /// <summary>
        /// 返回Gamertag（Returns the Gamertag of the given signed in player, or a placeholder.）
        /// </summary>
        public static string GetName(this PlayerIndex player)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[player];

            // Player numbers are one based, so PlayerIndex.One without a gamer gives "Player 1".
            return (gamer != null) ? gamer.Gamertag : ("Player " + ((int)player + 1));
        }
        /// <summary>
        /// 返回已登陆用户（Returns the signed in player, or null.）
        /// </summary>
        public static SignedInGamer GetSignedInGamer(this PlayerIndex player)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[player];

            return gamer;
        }
    }

    /// <summary>
    /// Glue class to avoid 'Ambiguous call' warning
    /// </summary>
    public static class PlayerHelper
    {
        /// <summary>
        /// Calls the extension as a static method so callers avoid an ambiguous call with other
        /// GetName methods.
        /// </summary>
        public static string Name(PlayerIndex player)
        {
            return PlayerIndexExtensions.GetName(player);
        }
    }
}
