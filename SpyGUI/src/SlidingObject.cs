/*
 * Moves the object up from its start by MoveDistance over one second, then back down over the next
 * second, and repeats in fixed steps. inverseMode true means the object is rising.
 */
using UnityEngine;

public class SlidingObject : MonoBehaviour
{
	public float MoveDistance = 1.0f;
	private Vector3 _startPosition;
	private float _passedTime = 0.0f;
    private bool inverseMode = true;

	void Start ()
	{
        _startPosition = transform.position;
	}

	void FixedUpdate ()
	{
	    _passedTime += Time.fixedDeltaTime;
	    if (inverseMode == true)
	    {
            transform.position = _startPosition + new Vector3(0,_passedTime * MoveDistance ,0);
			
            if(_passedTime >= 1.0f)
            {
                _passedTime = 0.0f;
                inverseMode = false;
            }
	    }
        else
        {
            // With MoveDistance 2, at 0.25 s into the descent the offset is 2 - 0.5 = 1.5.
            transform.position = _startPosition + new Vector3(0, MoveDistance - _passedTime * MoveDistance, 0);
            if (_passedTime >= 1.0f)
            {
                _passedTime = 0.0f;
                inverseMode = true;
            }
        }
	}


}
