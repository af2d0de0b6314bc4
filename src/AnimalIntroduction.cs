/*
 * Plays a camera introduction for one animal. ShowcaseAnimal saves the camera position and current
 * GameState, then starts InitMovements as a coroutine. The coroutine zooms onto the animal, plays
 * its sound and shows its name through the celebration, pans to its end point, shows its home,
 * waits a second and zooms back. VoidIntroduction stops the coroutine part way and restores the
 * camera, pointer, input and name text from the saved values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimalIntroduction : MonoBehaviour
{
    /// <summary>
    /// Saved on the coroutine's first step, which StartCoroutine runs immediately, so it is set
    /// before ShowcaseAnimal returns.
    /// </summary>
    private float _camSize;
    public AnimationCurve curve;
    /// <summary>
    /// Null when no intro was started or after VoidIntroduction, which then does nothing.
    /// </summary>
    private IEnumerator _intro;
    private GameState _gameState;
    private Vector3 _camStartPos;

    public void ShowcaseAnimal(int id, int spriteId)
    {
        _camStartPos = Camera.main.transform.position;
        _gameState = UserInterface.System.StateMachine.State as GameState;
        _intro = InitMovements(id, spriteId);
        StartCoroutine(_intro);
    }

    public void VoidIntroduction()
    {
        if (_intro == null) return;
        StopCoroutine(_intro);
        _intro = null;
        Camera.main.transform.position = new Vector3(_camStartPos.x, _camStartPos.y, _camStartPos.z);
        Camera.main.orthographicSize = _camSize;
        TutorialSequencer.NewPointer();
        GridInput.Instance.StopInput(false);
        _gameState.ShowAnimalNameText(string.Empty, false);
        Puzzle.Instance.CheckTutorialMisc();
    }

    public IEnumerator InitMovements(int animalId, int spriteId)
    {
        TutorialSequencer.DestroyPointer();
        _camSize = Camera.main.orthographicSize;
        float time = 0.8f;
        // Each camera move takes 0.8 seconds: index rises by 1.25 times the frame time, about
        // 0.021 per frame at 60 fps.
        float degradeRate = 1 / time;
        float index = 0;
        float targetCamSize = Camera.main.orthographicSize;
        Vector3 animalCamPos = Camera.main.transform.position;
        Transform animalTrans = GridPathObjects.Instance.GetAnimalPosition(animalId);
        // Aims 0.3 units above the animal and keeps the camera's own z, so only x and y change.
        Vector3 animalPos = new Vector3(animalTrans.position.x, animalTrans.position.y + 0.3f, Camera.main.transform.position.z);
        Transform endTrans = Puzzle.Instance.ReturnEndPoint(animalId).node.SpritePos;
        Vector3 endPos = new Vector3(endTrans.position.x, endTrans.position.y, Camera.main.transform.position.z);

        index = 0;
        while (index < 1)
        {
            index += degradeRate * Time.deltaTime;
            Camera.main.transform.position = Vector3.Lerp(animalCamPos, animalPos, curve.Evaluate(index));
            // Zooms toward a fixed orthographic size of 0.55 while the position pans.
            Camera.main.orthographicSize = Mathf.Lerp(targetCamSize, 0.55f, curve.Evaluate(index));
            yield return null;
        }

        AudioPool.Instance.PlaySound(GridSprites.Instance.GetAnimalSound(spriteId));
        _gameState.ShowAnimalNameText(AnimalNames.GetAnimalName(spriteId), true);
        float waitTime = GridPathObjects.Instance.PlayCelebrationAnimation(animalId);
        // Holds the close-up for as long as the celebration animation reports.
        yield return new WaitForSeconds(waitTime);

        _gameState.ShowAnimalNameText(string.Empty, false);
        // The pan starts from wherever the zoom ended and leaves the zoomed size unchanged.
        animalCamPos = Camera.main.transform.position;
        index = 0;
        while (index < 1)
        {
            index += degradeRate * Time.deltaTime;
            Camera.main.transform.position = Vector3.Lerp(animalCamPos, endPos, curve.Evaluate(index));
            yield return null;
        }
        Puzzle.Instance.ShowHome(animalId);
        yield return new WaitForSeconds(1);
        Vector3 camPos = Camera.main.transform.position;
        float startSize = Camera.main.orthographicSize;
        index = 0;
        while (index < 1)
        {
            index += degradeRate * Time.deltaTime;
            Camera.main.transform.position = Vector3.Lerp(camPos, new Vector3(_camStartPos.x, _camStartPos.y, _camStartPos.z), curve.Evaluate(index));
            // Returns to the size saved on the first step.
            Camera.main.orthographicSize = Mathf.Lerp(startSize, _camSize, curve.Evaluate(index));
            yield return null;
        }

        TutorialSequencer.NewPointer();
        GridInput.Instance.StopInput(false);
        Puzzle.Instance.CheckTutorialMisc();
    }
}
