/*
 * Starting values for a new player's hints, lives, life cap, spin tokens and coins, plus a
 * Facebook currency bonus.
 */
namespace ParseModule
{
    public static class Constants
    {
        public const int INITIAL_HINTS = 3;
        public const int INITIAL_LIVES = 5;
        public const int INITIAL_MAX_LIVES = 5;
        public const int INITIAL_SPIN_TOKENS = 0;
        public const int INITIAL_CURRENCY = 30;
        public const int FACEBOOK_CURRENCY_BONUS = 6;
    }
}
