/*
 * Applies random jitter to this object's local position, rotation or scale. Each Manipulation
 * captures the starting local pose in Init, picks a random value and snaps to it at once.
 * Afterwards, only entries with m_Loop are updated each frame: they pick a new target every m_Time
 * seconds and ease toward it. Awake and PoolOnStart both run Init, so the base pose is re-captured
 * from wherever the object is at that moment.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectManipulation : MonoBehaviour {
	[System.Serializable]
	public class Manipulation {
		public enum Type { None = -1, Position = 0, Rotation = 1, Scale = 2 }

		[System.Flags]
		public enum Axis { X_Axis = (1 << 0), Y_Axis = (1 << 1), Z_Axis = (1 << 2), XY_Axis = (X_Axis | Y_Axis), XZ_Axis = (X_Axis | Z_Axis), YZ_Axis = (Y_Axis | Z_Axis), XYZ_Axis = (X_Axis | Y_Axis | Z_Axis) };

		public Type m_Type;
		/// <summary>
		/// Flags: a combined value such as XY_Axis enables randomisation on each axis it includes.
		/// </summary>
		public Axis m_Axis = Axis.XYZ_Axis;
		public bool m_Loop = false;
		public bool m_Sway = false;
		public Vector2 m_Range1;
		public Vector2 m_Range2;
		public float m_Time;
		public float m_Speed;

		/// <summary>
		/// With m_Sway on, RandomVector alternates between m_Range1 and m_Range2 on each pick;
		/// otherwise m_Range1 is always used.
		/// </summary>
		private bool m_FirstRange = true;

		private float m_Timer;
		private Vector2 m_TempRange;
		private Vector3 m_RandomVector;
		private Vector3 m_InitialPosition;
		private Quaternion m_InitialRotation;
		private Transform m_Object;

		public void Init(Transform i_Object) {
			m_Object = i_Object;
			m_InitialPosition = m_Object.localPosition;
			m_InitialRotation = m_Object.localRotation;
			if (m_Loop) {
				m_Timer = Time.time;
			}
			RandomVector();
			switch (m_Type) {
				case Type.Position:
					m_Object.localPosition = m_InitialPosition + m_RandomVector;
					break;
				case Type.Rotation:
					m_Object.localRotation = m_InitialRotation * Quaternion.Euler(m_RandomVector);
					break;
				case Type.Scale:
					// Scale is set absolutely, not relative to the starting scale.
					m_Object.localScale = m_RandomVector;
					break;
				default:
					break;
			}
		}

		public void Update() {
			if (Time.time - m_Timer >= m_Time) {
				RandomVector();
				m_Timer = Time.time;
			}

			switch (m_Type) {
				case Type.Position:
					// The factor m_Speed * deltaTime closes a fraction of the remaining gap each
					// frame, about 3.3% at speed 2 and 60 fps, so motion slows near the target and
					// never quite arrives before the next pick.
					m_Object.localPosition = Vector3.Lerp(m_Object.localPosition, m_InitialPosition + m_RandomVector, m_Speed * Time.deltaTime);
					break;
				case Type.Rotation:
					m_Object.localRotation = Quaternion.Lerp(m_Object.localRotation, m_InitialRotation * Quaternion.Euler(m_RandomVector), m_Speed * Time.deltaTime);
					break;
				case Type.Scale:
					m_Object.localScale = Vector3.Lerp(m_Object.localScale, m_RandomVector, m_Speed * Time.deltaTime);
					break;
				default:
					break;
			}
		}

		private void RandomVector() {
			if (m_Type == Type.Position || m_Type == Type.Rotation) {
				m_TempRange = m_FirstRange ? m_Range1 : m_Range2;
				if(m_Sway)
				{
					m_FirstRange = !m_FirstRange;
				}

				// Position and rotation draw each enabled axis separately and leave disabled axes
				// at 0; range (-5, 5) with XY_Axis might give (3.1, -4.2, 0).
				float randomX = 0;
				float randomY = 0;
				float randomZ = 0;

				if ((m_Axis & Axis.X_Axis) == Axis.X_Axis)
					randomX = Random.Range(m_TempRange.x, m_TempRange.y);

				if ((m_Axis & Axis.Y_Axis) == Axis.Y_Axis)
					randomY = Random.Range(m_TempRange.x, m_TempRange.y);

				if ((m_Axis & Axis.Z_Axis) == Axis.Z_Axis)
					randomZ = Random.Range(m_TempRange.x, m_TempRange.y);

				m_RandomVector.x = randomX;
				m_RandomVector.y = randomY;
				m_RandomVector.z = randomZ;
			} else {
				m_TempRange = m_FirstRange ? m_Range1 : m_Range2;
				if (m_Sway) {
					m_FirstRange = !m_FirstRange;
				}

				// Scale draws one value for all enabled axes so they stay proportional; disabled
				// axes keep 1.
				m_RandomVector = Vector3.one;
				float randomVal = Random.Range(m_TempRange.x, m_TempRange.y);

				if ((m_Axis & Axis.X_Axis) == Axis.X_Axis)
					m_RandomVector.x = randomVal;

				if ((m_Axis & Axis.Y_Axis) == Axis.Y_Axis)
					m_RandomVector.y = randomVal;

				if ((m_Axis & Axis.Z_Axis) == Axis.Z_Axis)
					m_RandomVector.z = randomVal;
			}
		}
	}

	public List<Manipulation> m_Manipulations = new List<Manipulation>();

	private Transform m_Transform;

	void Awake() {
		m_Transform = transform;
		foreach (Manipulation item in m_Manipulations) {
			item.Init(m_Transform);
		}
	}
	void PoolOnStart() {
		foreach (Manipulation item in m_Manipulations) {
			item.Init(m_Transform);
		}
	}

	// Update is called once per frame
	void Update() {
		foreach (Manipulation item in m_Manipulations) {
			if (item.m_Loop) {
				item.Update();
			}
		}
	}
}
