/*
 * Run after every login: puts right what a save from an older build, a server copy or a broken
 * write can leave wrong in the user's game state before the game reads it. Lives are kept within
 * 0 and the lives cap (never below the starting cap), counts are kept from going negative, and
 * each quest's rows of scores, stars and attempts are padded to the quest's puzzle count in the
 * quest breakdown, so a puzzle the game looks up is always there.
 */
#region
using System.Collections.Generic;
using UnityEngine;
#endregion

namespace ParseModule {
    public static class DataValidate {
        /// <summary> Validates the local user's game state, saving it if anything had to change. </summary>
        public static void Check() {
            if (UserController.LocalUser == null) return;

            LocalData.GameState gameState = UserController.LocalUser.GameState;
            int mended = 0;

            if (gameState.MaxLives < Constants.INITIAL_MAX_LIVES) {
                gameState.MaxLives = Constants.INITIAL_MAX_LIVES;
                mended++;
            }
            mended += Clamp(ref gameState.Lives, 0, gameState.MaxLives);
            mended += Clamp(ref gameState.Hints, 0, int.MaxValue);
            mended += Clamp(ref gameState.RevealLocationBooster, 0, int.MaxValue);
            mended += Clamp(ref gameState.SpinTokens, 0, int.MaxValue);

            mended += PadRows(gameState.Scores, 0f);
            mended += PadRows(gameState.Stars, 0);
            mended += PadRows(gameState.Attempts, 0);

            if (mended == 0) return;

            if (Log.Validate(Log.Type.Server, Log.Verbosity.Warning)) {
                Debug.LogWarning("DataValidate - Check() : Mended " + mended + " value(s) of the game state.");
            }
            gameState.Changes++;
            UserController.Save();
        }

        /// <returns> 1 if the value had to be moved into the range, else 0. </returns>
        static int Clamp(ref int value, int min, int max) {
            int clamped = Mathf.Clamp(value, min, max);
            if (clamped == value) return 0;

            value = clamped;
            return 1;
        }

        /// <returns> The number of quest rows that were shorter than the quest's puzzle count. </returns>
        static int PadRows<T>(List<List<List<T>>> maps, T empty) {
            int padded = 0;
            for (int map = 0; map < maps.Count; map++) {
                for (int quest = 0; quest < maps[map].Count; quest++) {
                    List<T> row = maps[map][quest];
                    int puzzleAmount = MapConstants.PuzzleAmount(map, quest);
                    if (row.Count >= puzzleAmount) continue;

                    while (row.Count < puzzleAmount) {
                        row.Add(empty);
                    }
                    padded++;
                }
            }
            return padded;
        }
    }
}
