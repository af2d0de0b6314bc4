/*
 * Logs a 5x5 index matrix and its vertical flip to the console on Start.
 */
using MatrixManipulation;
using UnityEngine;

public class MatrixTest : MonoBehaviour {

    void Start() {

        int[] matrix = Matrix.BlankMatrix(5);
		Debug.Log(Matrix.StringRepresentation(matrix));
		Debug.Log(Matrix.StringRepresentation(Matrix.FlipVertically(matrix)));
    }
}
