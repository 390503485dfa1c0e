/*
 * Moves an arrow marker along a queue of points. Callers place it, append target points and call
 * Move with a speed; Update interpolates each segment and dequeues the next until the queue
 * empties, then Stop fires the stop callback. Positions given by callers refer to the arrow's tip,
 * which ArrowTipToCenter converts to the sprite centre.
 */
using System.Collections.Generic;
using UnityEngine;

using Aloha.PlayerPrefs;
using Aloha.Serialize;

public class PlayerLocator : MonoBehaviour
{
    public delegate void OnStopCallback();

    private Transform _myTransform;
    private Vector2 _arrowTipToCenter;
    private bool _arrowTipToCenterInitialized = false;

    private enum PlayerLocatorState { STOPPED, MOVING }
    private PlayerLocatorState state;
    private Queue<Vector2> posQueue;
    private Vector2 from;
    private Vector2 to;
    private float speed;
    private float speedNormalized;
    private float progress;
    private OnStopCallback stopCallback;

    public Transform MyTransform
    {
        get
        {
            if (_myTransform == null)
                _myTransform = transform;
            return _myTransform;
        }
    }

    /// <summary>
    /// Computed once from the first child sprite: a quarter of its width to the left and half its
    /// height up, both scaled.
    /// </summary>
    public Vector2 ArrowTipToCenter
    {
        get
        {
            if(!_arrowTipToCenterInitialized)
            {
                ForgeSprite fs = transform.GetChild(0).GetComponent<ForgeSprite>();
                _arrowTipToCenter.x = -(fs.size.x*0.25f*fs.GetUniformScale());
                _arrowTipToCenter.y = (fs.size.y*0.50f*fs.GetUniformScale());
                _arrowTipToCenterInitialized = true;
            }
            return _arrowTipToCenter;
        }
    }

    public void SetStopCallback(OnStopCallback c)
    {
        stopCallback = c;
    }

    public void PlaceInitial(Vector2 pos)
    {
        Place(pos);
        // Stores the tip position so the first Move starts its segment from here.
        from = to = new Vector2(MyTransform.position.x, MyTransform.position.y) - ArrowTipToCenter;
    }

    public bool isStopped()
    {
        return state == PlayerLocatorState.STOPPED;
    }

    public void AppendMovement(Vector2 pos)
    {
        posQueue.Enqueue(pos);
    }

    public void Move(float s)
    {
        speed = s;
        this.state = PlayerLocatorState.MOVING;
        // With an empty queue this stops at once and fires the callback.
        NextMove();
    }

    public void Stop()
    {
        state = PlayerLocatorState.STOPPED;
        posQueue.Clear();
        if (stopCallback != null)
            stopCallback();
    }

    // Use this for initialization
    void Start()
    {
        state = PlayerLocatorState.STOPPED;
        posQueue = new Queue<Vector2>();
    }

    private void Place(Vector2 pos)
    {
        pos += ArrowTipToCenter;
        MyTransform.position = new Vector3(pos.x,pos.y, MyTransform.position.z);
    }

    private void NextMove()
    {   
        from = to;
        if (posQueue.Count > 0)
        {
            
            to = posQueue.Dequeue();
            // Progress per second is speed over segment length; e.g. speed 4 on a 2-unit segment
            // gives 2, covering it in 0.5 s.
            speedNormalized = speed / Vector2.Distance(from,to);
            progress = 0.0f;
        }
        else
        {
            Stop();
        }
    }

    void Update()
    {
        if(state == PlayerLocatorState.MOVING)
        {
            progress += speedNormalized * Time.deltaTime;
            // Vector2.Lerp clamps t to 1, so an overshooting frame lands exactly on the target
            // before the next segment starts from it.
            Place(Vector2.Lerp(from, to, progress));

            if (progress > 1.0f)
            {
                NextMove();
            }
        }
    }
}
