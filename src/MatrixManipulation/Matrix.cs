/*
 * Treats a square matrix as a flat row-major int array, with cell (x, y) at x + y * size. Each
 * transform builds a new array: it fills every output cell from one mirrored or rotated input cell
 * and leaves the input unchanged. Size is the truncated square root of the length.
 */
using System;
using UnityEngine;

namespace MatrixManipulation {

	public class Matrix {

		/// <summary>
		/// Returns the identity index matrix 0 to x*x-1, so a transform applied to it shows where
		/// each cell comes from.
		/// </summary>
		public static int[] BlankMatrix(int x) {
			int[] matrix = new int[x * x];

			for(int i = 0; i < matrix.Length; i++) {
				matrix[i] = i;
			}
			return matrix;
		}


		private static int Index(int x, int y, int size) {
			return x + (y * size);
		}

		/// <summary>
		/// Writes values separated by commas and ends each row with a newline. A size of 2 gives
		/// "0, 1\n2, 3\n".
		/// </summary>
		public static string StringRepresentation(int[] input) {
			int size = (int)Mathf.Sqrt(input.Length);
			string final = string.Empty;

            for (int i = 0; i < input.Length; i++) {
                final += input[i];
                if ((i + 1) % (size) == 0) final += "\n";
                else final += ", ";
            }

            return final;
		}

		public static int[] Rotate180(int[] input) {
			int size = (int)Mathf.Sqrt(input.Length);
			int[] output = new int[input.Length];

			for(int y = 0; y < size; y++) {
				for(int x = 0; x < size; x++) {
					output[Index(x, y, size)] = input[Index(size - x - 1, size - y - 1, size)];
				}
			}

			return output;
		}

		/// <summary>
		/// On a 3x3 index matrix the first row becomes 6, 3, 0.
		/// </summary>
		public static int[] Rotate90(int[] input) {
			int size = (int)Mathf.Sqrt(input.Length);
			int[] output = new int[input.Length];

			for(int y = 0; y < size; y++) {
				for(int x = 0; x < size; x++) {
					output[Index(x, y, size)] = input[Index(y, size - x - 1, size)];
				}
			}

			return output;
		}

		/// <summary>
		/// On a 3x3 index matrix the first row becomes 2, 5, 8.
		/// </summary>
		public static int[] Rotate270(int[] input) {
			int size = (int)Mathf.Sqrt(input.Length);
			int[] output = new int[input.Length];

			for(int y = 0; y < size; y++) {
				for(int x = 0; x < size; x++) {
					output[Index(x, y, size)] = input[Index(size - y - 1, x, size)];
				}
			}

			return output;
		}

		public static int[] FlipHorizontally(int[] input) {
			int size = (int)Mathf.Sqrt(input.Length);
			int[] output = new int[input.Length];

			for(int y = 0; y < size; y++) {
				for(int x = 0; x < size; x++) {
					output[Index(x, y, size)] = input[Index(size - x - 1, y, size)];
				}
			}

			return output;
		}

		public static int[] FlipVertically(int[] input) {
			int size = (int)Mathf.Sqrt(input.Length);
			int[] output = new int[input.Length];

			for(int y = 0; y < size; y++) {
				for(int x = 0; x < size; x++) {
					output[Index(x, y, size)] = input[Index(x, size - y - 1, size)];
				}
			}

			return output;
		}

	}

}
