/*
 * Moves this object toward a target every frame, using a serializable config for per-axis locking,
 * an offset and a smoothing factor. When the config's delay is zero or less, Update lerps at once.
 * When the delay is positive, Update starts a coroutine that computes the lerped position right
 * away and applies it after the delay.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class FollowConfig
{
	public float _smoothSpeed = 0.125f;

	public Vector3 _offset;

	public bool _fixedX;
	public bool _fixedY;
	public bool _fixedZ;

	public float _deltaTime;

	private FollowConfig()
	{
	}

	private FollowConfig(FollowConfig config)
	{
		_smoothSpeed = config._smoothSpeed;
		_offset = config._offset;
		_fixedX = config._fixedX;
		_fixedY = config._fixedY;
		_fixedZ = config._fixedZ;
	}
}

public class Follow : MonoBehaviour
{
	public Transform _target;

	public FollowConfig config;

	//Use to fix camera;
	private float _desiredX;
	private float _desiredY;
	private float _desiredZ;

	private Vector3 _desiredPosition;

	public void SetDesiredPosition(Vector3 _v3)
	{
		_desiredPosition = _v3;
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (config._deltaTime > 0)
		{
			// A new coroutine starts every frame while the delay is positive, so several can be
			// pending at once. Each one applies the position computed in the frame it started.
			StartCoroutine(FollowTargetLate());
		}
		else
		{
			FollowTarget();
		}
	}

	private void FollowTarget()
	{
		if (config._fixedX)
		{
			// A locked axis targets world 0 plus the offset, not the current position. With
			// _fixedX set and an offset x of 2, the desired x is 2.
			_desiredX = 0;
		}
		else
		{
			_desiredX = _target.position.x;
		}

		if (config._fixedY)
		{
			_desiredY = 0;
		}
		else
		{
			_desiredY = _target.position.y;
		}

		if (config._fixedZ)
		{
			_desiredZ = 0;
		}
		else
		{
			_desiredZ = _target.position.z;
		}

		_desiredPosition = new Vector3(_desiredX, _desiredY, _desiredZ);
		_desiredPosition = _desiredPosition + config._offset;

		// With _smoothSpeed 0.125 at timeScale 1, the factor is 0.1875, so each call closes about
		// 19% of the remaining gap. At timeScale 0 the object does not move.
		Vector3 smoothPosition = Vector3.Lerp(transform.position, _desiredPosition,
			config._smoothSpeed * 1.5f * Time.timeScale);
		transform.position = smoothPosition;
	}

	private IEnumerator FollowTargetLate()
	{
		if (config._fixedX)
		{
			_desiredX = 0;
		}
		else
		{
			_desiredX = _target.position.x;
		}

		if (config._fixedY)
		{
			_desiredY = 0;
		}
		else
		{
			_desiredY = _target.position.y;
		}

		if (config._fixedZ)
		{
			_desiredZ = 0;
		}
		else
		{
			_desiredZ = _target.position.z;
		}

		_desiredPosition = new Vector3(_desiredX, _desiredY, _desiredZ);
		_desiredPosition = _desiredPosition + config._offset;

		Vector3 smoothPosition = Vector3.Lerp(transform.position, _desiredPosition,
			config._smoothSpeed * 1.5f * Time.timeScale);
		yield return new WaitForSeconds(config._deltaTime);

		// The delay is checked again after waiting, so setting _deltaTime to 0 during the wait
		// drops the pending moves.
		if (config._deltaTime > 0)
		{
			transform.position = smoothPosition;
		}
	}
}
