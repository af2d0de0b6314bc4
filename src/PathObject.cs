/*
 * Moves one animal token along a drawn line, one tile at a time. Init spawns a shadow object with
 * the animal as its child. QueueMovement adds tiles to a queue, and CheckQueue starts MoveIcon
 * when no run is active; each run moves to one tile and then calls CheckQueue again.
 * SetNewPosition cancels all queued movement and snaps to a tile. Bridge tiles switch the token
 * between a depth taken from y and a fixed under-bridge z through _runningUnder, _depthPending and
 * _bridgeClearElement, which MoveIcon, SetBridgeDepth and CorrectDepthDelay share.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PathObject : MonoBehaviour
{
    private bool _movementActive;
    private bool _walk;
    private GridElement _lastTile;
    private Coroutine _moveIcon;
    private int _thisId;
    private Animation _animation;
	private int _gridBounds;
	private bool _endPointReached;

    private Transform _animal;
    private Transform _shadow;

    private float newDepth;

    public Transform thisTransform;

    /// <summary>
    /// Tiles waiting to be visited; each MoveIcon run removes one.
    /// </summary>
    private readonly Queue<GridElement> _pathQue = new Queue<GridElement>();
    /// <summary>
    /// Seconds for one tile move and for one FaceInward turn.
    /// </summary>
    private float _time = 0.50f;

    public bool walking { get; set; }

    /// <summary>
    /// Holds the array reference RotateAnimal last returned; MoveIcon compares it by reference
    /// against the rotation table.
    /// </summary>
    private float[] _lastRotation;

    /// <summary>
    /// id picks the animal prefab, while lineID becomes _thisId, which sets depth and picks the
    /// rotation entry; bounds is the grid coordinate treated as the far edge.
    /// </summary>
    public void Init(int id, Transform newPosition, GridElement element, Transform parent, int bounds, int lineID)
    {
        _thisId = lineID;
        // _thisId is set on the line above because GetDepth reads it.
        newDepth = GetDepth(newPosition.position.y);
        _initialDepth = newDepth;
        _gridBounds = bounds;
        gameObject.transform.position = new Vector3(newPosition.position.x, newPosition.position.y, newDepth);

        // The shadow comes from the "Animal" prefab; the animal comes from "AnimalPrefabs/Animal_"
        // + id, and the object SpawnAnimal returns is the one kept.
        var tempObject = (GameObject)Instantiate(Resources.Load("Animal", typeof(GameObject)));
        _shadow = tempObject.transform;

        tempObject = (GameObject)Instantiate(Resources.Load("AnimalPrefabs/Animal_" + id, typeof(GameObject)));
        tempObject = tempObject.GetComponent<AnimalBuilder>().SpawnAnimal();

        _animal = tempObject.transform;
        _shadow.transform.parent = parent;
        // The animal is a child of the shadow, and the shadow is a child of the given parent.
        tempObject.transform.parent = _shadow.transform;

        _shadow.transform.localPosition = new Vector3(0, -0.2f, 0);
        _animal.transform.localPosition = new Vector3(0, 0, -0.15f);

        thisTransform = _shadow.transform;
        _animation = tempObject.GetComponent<Animation>();
        _animation.Play("Idle");
        // Starts Idle at a random point in the clip, so tokens created together are out of step.
        _animation["Idle"].time = Random.Range(0, _animation["Idle"].length);
        _lastTile = null;
    }

    /// <summary>
    /// y 5 with _thisId 2 gives 5 * 20 - 80 - 2 = 18; subtracting the id gives tokens at the same y
    /// distinct depths.
    /// </summary>
    private float GetDepth(float y)
    {
        return y * 20 - 80 - _thisId;
    }

    public int GetId()
    {
        return _thisId;
    }

    public void QueueMovement(GridElement element)
    {
        _pathQue.Enqueue(element);
        CheckQueue();
    }

    /// <summary>
    /// The flag is set after CheckQueue starts a run, and MoveIcon reads it only after its loop
    /// yields, so the run that empties the queue sees it.
    /// </summary>
    public void QueueMovement(GridElement element, bool movementComplete)
    {
        _pathQue.Enqueue(element);
        CheckQueue();
        _endPointReached = movementComplete;
    }

    /// <summary>
    /// _movementActive keeps a single MoveIcon running at a time.
    /// </summary>
    private void CheckQueue()
    {
        if (_pathQue.Count > 0 && !_movementActive)
        {
            _moveIcon = StartCoroutine(MoveIcon());
        }
    }

    private IEnumerator MoveIcon()
    {
        _movementActive = true;
        var element = _pathQue.Dequeue();
		var movePos = element.transform.position;

        // Reads _lastTile without a null check, so a bridge needs a previous tile.
        if (element.node.GetType() == typeof(GridBridgeElement))
        {

            //-Bridge tile offset is based on token input direction. Only tweeked for horizontal bridge tiles

            if (GetTilePosition(_lastTile.node.GridPosition, element.node.GridPosition) == TilePosition.Left || GetTilePosition(_lastTile.node.GridPosition, element.node.GridPosition) == TilePosition.Right)
            {
                // Entering from the side raises the token 0.25 onto the bridge, with depth from
                // the tile's unraised y.
                var newYPos = element.gameObject.transform.position.y + 0.25f;
                movePos = new Vector3(element.gameObject.transform.position.x, newYPos, GetDepth(element.gameObject.transform.position.y));
            }

            //-Force bridge depth validity when travelling between pit and another bridge tile

            var inputPosition = GetTilePosition(element.node.GridPosition, _lastTile.node.GridPosition);

            // Vertical entry means passing under; e.g. from (4,2) to (4,3) gives Above, and (4,4),
            // the tile beyond, becomes the element that ends the under state.
            if (inputPosition == TilePosition.Above || inputPosition == TilePosition.Below)
            {
                var belowTile = Grid.Get(element.node.GridPosition.x, element.node.GridPosition.y + 1);
                var aboveTile = Grid.Get(element.node.GridPosition.x, element.node.GridPosition.y - 1);

                if (inputPosition == TilePosition.Above)
                {
                    SetBridgeDepth(false, belowTile);
                }

                if (inputPosition == TilePosition.Below)
                {
                    SetBridgeDepth(false, aboveTile);
                }
            }
        }

        // With _time 0.5, i gains 2 * deltaTime per frame, so a move lasts about half a second.
        float rate = 1.0f / _time;
        float i = 0.0f;
        var startPoint = gameObject.transform.position;
        var endPoint = movePos;

        while (i < 1 && _movementActive)
        {
            // CorrectDepthDelay clears _depthPending at once, so it starts once per pending state.
            if (_bridgeClearElement == null && _depthPending)
            {
                StartCoroutine(CorrectDepthDelay());
            }

            if (startPoint != endPoint && !_walk)
            {
                walking = true;
                _animation.CrossFade("Run", 0.2f);

            }
            // With no previous tile the loop only waits about _time without moving or turning;
            // _lastTile is then set for the next move.
            if (_lastTile != null)
            {
                if (!_runningUnder)
                {
                    // Depth is recomputed from each end's y, so z changes with y along the move.
                    transform.position = Vector3.Lerp(new Vector3(startPoint.x, startPoint.y, GetDepth(startPoint.y)), new Vector3(endPoint.x, endPoint.y, GetDepth(endPoint.y)), i);
                }
                else
                {
                    // Under a bridge the z stays fixed at -0.15.
                    transform.position = Vector3.Lerp(new Vector3(startPoint.x, startPoint.y, -0.15f), new Vector3(endPoint.x, endPoint.y, -0.15f), i);
                }

                var angle = RotateAnimal(_lastTile.node.GridPosition, element.node.GridPosition);
                // Slerp from the current rotation with factor i, so the turn reaches its target as
                // i nears 1.
                _animal.transform.rotation = Quaternion.Slerp(_animal.transform.rotation, Quaternion.Euler(angle[0], angle[1], angle[2]), i);
            }
            i += Time.deltaTime * rate;

            // Reaching the element that ends the under state clears it, so later frames with
            // _depthPending start CorrectDepthDelay.
            if (_bridgeClearElement != null && _bridgeClearElement == element)
            {
                _bridgeClearElement = null;
            }

            yield return null;
        }

        // Only when no tile is queued: go idle and face inward at an edge, 0 turning left and 1
        // turning right.
        if (_pathQue.Count == 0)
        {
            _animation.CrossFade("Idle", 0.2f);

            _walk = false;
            walking = false;
			if(element.node.GridPosition.x == _gridBounds)
			{
				StartCoroutine(FaceInward(0));
			}else if(element.node.GridPosition.x == 0)
			{
				StartCoroutine(FaceInward(1));
			}else if(element.node.GridPosition.y == 0 || element.node.GridPosition.y == _gridBounds)
			{
				StartCoroutine(FaceInward(0));
			}

            // At the line's end an up or down facing is first turned left, then Home plays
            // followed by Idle.
            if (_endPointReached)
            {

                if (_lastRotation == GridPathObjects.Instance.AnimalRotations[_thisId].UpRotation || _lastRotation == GridPathObjects.Instance.AnimalRotations[_thisId].DownRotation)
                {
                    StartCoroutine(FaceInward(0));
                }

                _animation.CrossFade("Home", 0.2f);
                _animation.PlayQueued("Idle");
            }
        }

        // Set after the loop so the next move turns from this tile; CheckQueue then starts the
        // next queued move.
        _lastTile = element;
        _movementActive = false;
        CheckQueue();
    }

    /// <summary>
    /// Snaps to a tile and treats its input tile as the previous one; queued moves and bridge state
    /// are cleared.
    /// </summary>
    public void SetNewPosition(GridElement element)
    {
        var movePos = element.transform.position;

        if (element.node.GetType() == typeof(GridBridgeElement))
        {
            if (GetTilePosition(element.node.GetTileInput(element).node.GridPosition, element.node.GridPosition) == TilePosition.Left || GetTilePosition(element.node.GetTileInput(element).node.GridPosition, element.node.GridPosition) == TilePosition.Right)
            {
                var newYPos = element.gameObject.transform.position.y + 0.25f;
                movePos = new Vector3(element.gameObject.transform.position.x, newYPos, GetDepth(element.gameObject.transform.position.y));
            }

            //-Force bridge depth validity when travelling between pit and another bridge tile

            var inputPosition = GetTilePosition(element.node.GetTileInput(element).node.GridPosition, element.node.GridPosition);

            if (inputPosition == TilePosition.Above || inputPosition == TilePosition.Below)
            {
                var belowTile = Grid.Get(element.node.GridPosition.x, element.node.GridPosition.y + 1);
                var aboveTile = Grid.Get(element.node.GridPosition.x, element.node.GridPosition.y - 1);

                if (inputPosition == TilePosition.Above)
                {
                    SetBridgeDepth(false, belowTile);
                }

                if (inputPosition == TilePosition.Below)
                {
                    SetBridgeDepth(false, aboveTile);
                }
            }
        }

        // Stops the running move so it cannot overwrite the new position.
        if (_movementActive)
        {
            StopCoroutine(_moveIcon);
            _movementActive = false;
            walking = false;
            _animation.CrossFade("Idle", 0.2f);
        }

        // These resets run after the bridge check above, so of the state SetBridgeDepth sets there
        // only _runningUnder is kept.
        _pathQue.Clear();
        _depthPending = false;
        _bridgeClearElement = null;
        _endPointReached = false;
        // The next queued move turns from the input tile.
        _lastTile = element.node.GetTileInput(element);

        // Over a bridge the token is raised 0.25; under it z is -0.15; elsewhere depth comes from
        // y.
        if (element.node.GetType() == typeof(GridBridgeElement) && _runningUnder == false)
        {
            gameObject.transform.position = new Vector3(element.gameObject.transform.position.x, element.gameObject.transform.position.y + 0.25f, GetDepth(movePos.y));
        }
        else if (element.node.GetType() == typeof(GridBridgeElement) && _runningUnder == true)
        {
            gameObject.transform.position = new Vector3(element.gameObject.transform.position.x, element.gameObject.transform.position.y, -0.15f);
        }
        else
        {
            gameObject.transform.position = new Vector3(element.gameObject.transform.position.x, element.gameObject.transform.position.y, GetDepth(movePos.y));
        }
    }

    /// <summary>
    /// Says where currentTile lies relative to comparisonTile: Above when its y is larger. Equal or
    /// diagonal pairs fall back to Above, e.g. (1,1) against (2,2).
    /// </summary>
    public static TilePosition GetTilePosition(IntVector2 currentTile, IntVector2 comparisonTile)
    {
        var tilePosition = TilePosition.Above;

        if (currentTile.x == comparisonTile.x && currentTile.y > comparisonTile.y)
        {
            tilePosition = TilePosition.Above;
        }
        else if (currentTile.x == comparisonTile.x && currentTile.y < comparisonTile.y)
        {
            tilePosition = TilePosition.Below;
        }
        else if (currentTile.y == comparisonTile.y && currentTile.x < comparisonTile.x)
        {
            tilePosition = TilePosition.Right;
        }
        else if (currentTile.y == comparisonTile.y && currentTile.x > comparisonTile.x)
        {
            tilePosition = TilePosition.Left;
        }

        return tilePosition;
    }

    /// <summary>
    /// Moving from (3,4) to (3,5) gives Below, so DownRotation is used; the chosen array is kept in
    /// _lastRotation.
    /// </summary>
    private float[] RotateAnimal(IntVector2 start, IntVector2 end)
    {
        var tilePosition = GetTilePosition(start, end);

        var newDirection = new float[3];

        switch (tilePosition)
        {
            case TilePosition.Above:
                newDirection = GridPathObjects.Instance.AnimalRotations[_thisId].UpRotation;
                break;
            case TilePosition.Below:
                newDirection = GridPathObjects.Instance.AnimalRotations[_thisId].DownRotation;
                break;
            case TilePosition.Left:
                newDirection = GridPathObjects.Instance.AnimalRotations[_thisId].LeftRotation;
                break;
            case TilePosition.Right:
                newDirection = GridPathObjects.Instance.AnimalRotations[_thisId].RightRotation;
                break;
        }
        _lastRotation = newDirection;
        return newDirection;
    }

    /// <summary>
    /// Direction 0 turns to LeftRotation and any other value to RightRotation, over _time seconds.
    /// </summary>
    IEnumerator FaceInward(int direction)
    {
        float rate = 1.0f / _time;
        float i = 0.0f;
        while (i < 1)
        {
            if (direction == 0)
            {
                var newDirection = GridPathObjects.Instance.AnimalRotations[_thisId].LeftRotation;
                _animal.transform.rotation = Quaternion.Slerp(_animal.transform.rotation, Quaternion.Euler(newDirection[0], newDirection[1], newDirection[2]), i);
            }
            else
            {
                var newDirection = GridPathObjects.Instance.AnimalRotations[_thisId].RightRotation;
                _animal.transform.rotation = Quaternion.Slerp(_animal.transform.rotation, Quaternion.Euler(newDirection[0], newDirection[1], newDirection[2]), i);
            }

            i += (Time.deltaTime * rate);
            yield return null;
        }

        yield break;
    }

    /// <summary>
    /// After 0.7 seconds the token goes back over bridges, unless an element that ends the under
    /// state was set meanwhile.
    /// </summary>
    IEnumerator CorrectDepthDelay()
    {
        _depthPending = false;
        yield return new WaitForSeconds(0.70f);

        if (_bridgeClearElement == null)
        {
            SetBridgeDepth(true, null);
        }
    }
    
    /// <summary>
    /// true puts the token back over bridges with depth from its current y; false marks it as under
    /// until bridgeElement is reached.
    /// </summary>
    public void SetBridgeDepth(bool above, GridElement bridgeElement)
    {
        if (above)
        {
            _runningUnder = false;
            newDepth = _initialDepth;
            transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, GetDepth(gameObject.transform.position.y));
        }
        else
        {
            _depthPending = true;
            _runningUnder = true;
            _bridgeClearElement = bridgeElement;
        }
    }

    public void PlayCelebrationAnimation()
    {
        _animation.CrossFade("Home", 0.2f);
        _animation.PlayQueued("Idle");
    }

    /// <summary>
    /// Length in seconds of the Home clip that PlayCelebrationAnimation plays.
    /// </summary>
    public float ReturnCelebrationLength()
    {
        return _animation.GetClip("Home").length;
    }

    public enum TilePosition
    {
        Above,
        Below,
        Right,
        Left
    }

    private float _initialDepth;
	private GridElement _lastSquare;
    private bool _runningUnder;
    private bool _depthPending;
    private GridElement _bridgeClearElement;
}
