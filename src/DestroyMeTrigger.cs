/*
 * Destroys the whole game object this component is attached to when DestroyMe is called.
 */
using UnityEngine;

public class DestroyMeTrigger : MonoBehaviour 
{
	public void DestroyMe()
	{
		Destroy(gameObject);
	}
}
