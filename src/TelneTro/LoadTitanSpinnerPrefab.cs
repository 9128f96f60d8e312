using UnityEngine;

namespace TelneTro
{    
    public class LoadTitanSpinnerPrefab : MonoBehaviour
    {
        public GameObject titanSpinnerPrefab;        
        
        private GameObject m_spinner = null;
        
        /// <summary>
        /// A new spinner is created on every enable and destroyed on every disable, so each showing
        /// starts from a fresh instance.
        /// </summary>
        void OnEnable()
        {            
            // instantiate the spinner as a child of this menu item
            m_spinner = Instantiate(titanSpinnerPrefab, transform.position, Quaternion.identity) as GameObject;
            // Parenting makes the spinner follow the menu item.
            m_spinner.transform.parent = gameObject.transform;
        }

        void OnDisable()
        {            
            // destroy prefab on disable so we garbage collect it
            Destroy(m_spinner);
            m_spinner = null;
        }
    }
}
