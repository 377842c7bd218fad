using UnityEngine;
using System.Collections;

/// <summary>
/// Wanders around its start position until a Player or Enemy enters the detect radius, then flees
/// that collider until it leaves.
/// </summary>
public class IdleFleeSteering : MonoBehaviour {
	IEnumerator _nextState;           // Holds the next state.
	IEnumerator _currentState;        // Holds the current state.

    Rigidbody2D _rigidBody;

	CircleCollider2D _collider;
	float _fleeAcceleration = 500f;
	float _seekAcceleration = 200f;
	float _detectRadius = 1.5f;
	float _idleRadius = 0.125f;

	Vector3 _home = Vector3.zero;
	Vector3 _target = Vector3.zero;

	/// <summary>
	/// Speed caps in units per second, applied after every force.
	/// </summary>
	static float  MAX_FLEE_SPEED = 3;
	static float  MAX_SEEK_SPEED = 1;

	// Start is called before the first frame update
	void Start() {
		// The detect radius is a trigger circle created here, so the trigger callbacks fire only
		// within _detectRadius (1.5).
		_collider = gameObject.AddComponent<CircleCollider2D>();
		if (_collider) {
			_collider.isTrigger = true;
			_collider.radius = _detectRadius;
		}
		
		_rigidBody = gameObject.AddComponent<Rigidbody2D>();
        if (_rigidBody) {
            // Without gravity, only the steering forces move the body.
            _rigidBody.gravityScale = 0;
        }
		
		// start from home
		_target = _home = transform.position;

		// set the seek state
		_currentState = Seek();

		// Launch the FSM logic.
		StartCoroutine(fsm());
	}
	
	/// <summary>
	/// Runs the current state until it ends, then swaps in the queued one. A state ends only when
	/// _nextState becomes non-null, so assigning _nextState is how a transition is requested.
	/// </summary>
	IEnumerator fsm() {
		while (true) {
			yield return StartCoroutine(_currentState);
			_currentState = _nextState;
			// Cleared so that the new state's loop runs instead of exiting at once.
			_nextState = null;
		}
	}

	IEnumerator Seek() {
		// Each frame pushes toward _target with a deltaTime-scaled force, then caps speed at
		// MAX_SEEK_SPEED (1).
		while (_nextState == null) {
            // steer towards target

            _rigidBody.AddForce((_target - transform.position).normalized * _seekAcceleration * Time.deltaTime);
			_rigidBody.velocity = Vector3.ClampMagnitude(_rigidBody.velocity, MAX_SEEK_SPEED);
			yield return null;

			// if we get close to the target, pick a new random target position around home
			if (Vector3.Distance(_target, transform.position) < 0.1f) {
				// The new target lies on the circle of _idleRadius (0.125) around home and counts
				// as reached within 0.1.
				float a = UnityEngine.Random.Range(0f, 360f);
				_target = _home + new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0) * _idleRadius;
			}
		}

		yield break;
	}

	IEnumerator Flee(Transform t) {
		// Pushes directly away from t each frame, capped at MAX_FLEE_SPEED (3).
		while (_nextState == null) {
			// steer away from target
            _rigidBody.AddForce((transform.position - t.position).normalized * _fleeAcceleration * Time.deltaTime);
            _rigidBody.velocity = Vector3.ClampMagnitude(_rigidBody.velocity, MAX_FLEE_SPEED);
			yield return null;
		}

		yield break;
	}

	/// <summary>OnTriggerEnter is called when the Collider other enters the trigger.</summary>
	/// <param name="other">The other Collider involved in this collision.</param>
	void OnTriggerEnter2D(Collider2D other) {
		if (other.tag == "Player" || other.tag == "Enemy") {
			// If several trigger events arrive before the state loop checks, the last one wins.
			_nextState = Flee(other.transform);		
		}
	}

	/// <summary>OnTriggerExit is called when the Collider other has stopped touching the trigger.</summary>
	/// <param name="other">The other Collider involved in this collision.</param>
	void OnTriggerExit2D(Collider2D other) {
		if (other.tag == "Player" || other.tag == "Enemy") {
			// Leaving the radius resumes seeking the last chosen _target.
			_nextState = Seek();
		}
	}
}
