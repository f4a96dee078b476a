/*
 * Moves toward an optional target each frame and dies on arrival or after LifeTime seconds,
 * whichever comes first. It raises OnDie once, then destroys itself.
 */
using System;
using UnityEngine;

public class Doober : MonoBehaviour
{
	public float Speed = 800f;
	public float LifeTime = 2f;

	public event Action OnDie;

	private GameObject m_target;
	private float m_age;

	public void UseTarget(GameObject target)
	{
		m_target = target;
	}

	private void Update()
	{
		m_age += Time.deltaTime;
		if (m_target != null)
		{
			transform.position = Vector3.MoveTowards(transform.position, m_target.transform.position, Speed * Time.deltaTime);
			if (Vector3.Distance(transform.position, m_target.transform.position) < 0.01f)
			{
				Die();
				return;
			}
		}
		if (m_age >= LifeTime)
		{
			Die();
		}
	}

	private void Die()
	{
		// The handler is cleared before it is invoked, so OnDie fires at most once even if Die
		// runs again before the object is gone.
		Action onDie = OnDie;
		OnDie = null;
		if (onDie != null)
		{
			onDie();
		}
		Destroy(gameObject);
	}
}
