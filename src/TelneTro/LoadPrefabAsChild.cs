/*
 * Creates a copy of the prefab at this object's position and parents it here on enable, keeping
 * that child across disables unless destroyOnDisable is set.
 */
using UnityEngine;

namespace TelneTro
{    
    public class LoadPrefabAsChild : MonoBehaviour
    {
        public GameObject prefab;        
        public bool destroyOnDisable;
        
        private GameObject m_childGameObject = null;
        
        private void OnEnable()
        {               
            // Without destroyOnDisable the child survives a disable, so this check stops each
            // re-enable from making another copy.
            if( m_childGameObject == null )
            {
                m_childGameObject = Instantiate(prefab, transform.position, Quaternion.identity) as GameObject;
                m_childGameObject.transform.parent = gameObject.transform;
            }
            return;
        }

        private void OnDisable()
        {        
            if(destroyOnDisable == true)
            {
                // destroy prefab on disable so we garbage collect it
                Destroy(m_childGameObject);
                m_childGameObject = null;
            }
        }
    }
}
