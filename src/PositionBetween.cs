/*
 * Moves this object to the midpoint of two scene objects found by name, on Start or from the
 * context menu. Only the axes whose _effectAxis component is non-zero change. In relative mode it
 * instead shifts the current position by half the left-to-right vector, scaled on each axis by
 * _relativeMult.
 */
using UnityEngine;

public class PositionBetween : MonoBehaviour 
{
	public string 	_leftObjectName;
	public string	_rightObjectName;
	public Vector3	_effectAxis;
	public bool		_relative;
	public Vector3	_relativeMult = Vector3.one;
	
	// Use this for initialization
	void Start () 
	{
		Position();
	}

    [ContextMenu("Position")]
    void Position()
    {
        // GameObject.Find only returns active objects; if either object is not found, nothing
        // moves.
        GameObject left = GameObject.Find(_leftObjectName);
        GameObject right = GameObject.Find(_rightObjectName);
        if (left != null && right != null)
        {
            Transform myT = transform;
            Vector3 pos = Vector3.zero;
            if (_relative)
            {
                // Relative mode: half the gap between the two objects, so left x 2 and right x 10
                // give an offset of 4.
                pos = (right.transform.position - left.transform.position) / 2;
            }
            else
            {
                // Absolute mode: the midpoint itself, so x 2 and x 10 give 6.
                pos = ((right.transform.position - left.transform.position) / 2) + left.transform.position;
            }
            if (_relative)
            {
                if (_effectAxis.x == 0)
                {
                    pos.x = 0;
                }
                if (_effectAxis.y == 0)
                {
                    pos.y = 0;
                }
                if (_effectAxis.z == 0)
                {
                    pos.z = 0;
                }
                pos = new Vector3(pos.x * _relativeMult.x, pos.y * _relativeMult.y, pos.z * _relativeMult.z);
                myT.position += pos;
            }
            else
            {
                // Axes set to 0 in _effectAxis keep this object's current coordinate.
                if (_effectAxis.x == 0)
                {
                    pos.x = myT.position.x;
                }
                if (_effectAxis.y == 0)
                {
                    pos.y = myT.position.y;
                }
                if (_effectAxis.z == 0)
                {
                    pos.z = myT.position.z;
                }
                myT.position = pos;
            }
        }
    }
}
