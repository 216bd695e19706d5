/*
 * Keeps a row of Toggle bullets under this transform. It clones _bulletPrefab or destroys the
 * oldest bullet until the count matches, and turns on only the bullet for the page being shown.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Pager : MonoBehaviour
{
	public Toggle _bulletPrefab;

	private List< Toggle > _bullets = new List< Toggle >();

    public void AddBullet()
	{
		// With no prefab set, nothing is added.
		if ( _bulletPrefab != null )
		{
			Toggle bullet = Object.Instantiate(_bulletPrefab);
			bullet.gameObject.SetActive(true);
            // worldPositionStays false keeps the prefab's local layout under the pager.
            bullet.transform.SetParent(this.transform, false);
            _bullets.Add(bullet);
		}
	}
	
	public void RemoveBullet()
	{
		if ( _bullets.Count > 0 )
		{
			Toggle bullet = _bullets[0];
			_bullets.RemoveAt(0);
			
			Object.Destroy( bullet.gameObject );
		}
	}
	
	public void SetBulletNum( int numBullets )
	{
		// The prefab check stops this loop from running forever when AddBullet cannot add
		// anything.
		while ( _bulletPrefab != null && _bullets.Count < numBullets )
		{
			AddBullet();
		}
		
		while( _bullets.Count > numBullets )
		{
			RemoveBullet();
		}
	}
	
	public void Show( int index )
	{
		// An index out of range leaves every toggle as it was.
		if ( index >= 0 && index < _bullets.Count )
		{
			for( int i = 0; i < _bullets.Count; i++ )
			{
				_bullets[i].isOn = (i == index);
			}
		}
	}
}
