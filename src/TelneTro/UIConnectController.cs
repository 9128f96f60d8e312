/*
 * Builds a scroll list of console connect buttons each time the object is enabled: first a copy of
 * the manual IP-entry button, then one randomly chosen prefab per console from the connection
 * manager. Pressing a console button starts a connection to that console and shows the
 * connect-attempt panel. Start hooks the panel's bring-in transition so the list redraws when the
 * panel appears.
 */
using WELRITEC;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TelneTro
{
    public class UIConnectController: MonoBehaviour
	{
        public List<GameObject> connectButtonPrefabs;

		private UIScrollList m_ScrollList;
		private List<SmartGlassConsole> m_consoleList = new List<SmartGlassConsole>();
		private System.Random m_rand = new System.Random();

        void Start ()
        {
            UIPanel panel = gameObject.GetComponent<UIPanel>();
            // bringinDelegate reads m_ScrollList, which InitializeItems sets only when the console
            // list is non-null, so the redraw depends on OnEnable having built the list first.
            panel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward).AddTransitionStartDelegate(this.bringinDelegate);
        }

        void OnEnable()
        {
            m_consoleList = XboxConnectionManager.Instance.ConsolesList;
            InitializeItems();
        }

		private void InitializeItems()
		{
			if ( m_consoleList == null )
				return;
			
			GameObject xbPanel = GameObject.Find("XBConnectPanel");
			m_ScrollList = xbPanel.transform.FindChild("XBScrollList").GetComponent<UIScrollList>();
			GameObject manualXBConnectButton = xbPanel.transform.Find("ConnectToIpTile/ButtonXBConnectIP").gameObject;

            manualXBConnectButton.transform.localPosition = new Vector3(0, 100, 0);

			int cnt = m_consoleList.Count;
			
			// Add enter IP button, relevant if unable to connect to a discovered Xbox
			m_ScrollList.ClearList(true);

			GameObject containerEnterIp = new GameObject();
			containerEnterIp.AddComponent<UIListItemContainer>();
			GameObject go = Instantiate(manualXBConnectButton) as GameObject;
			go.transform.parent = containerEnterIp.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = manualXBConnectButton.transform.parent.localScale;
			
			// Add this button to the scroll list
			m_ScrollList.AddItem(containerEnterIp);
			
			// for each found Xbox
			for(int i = 0; i < cnt; i++)
			{
                // Next(0,5) returns 0 to 4, so connectButtonPrefabs needs at least five entries.
                int prefabIndex = m_rand.Next(0,5);

                //gets random prefab
				GameObject container = Instantiate(connectButtonPrefabs[prefabIndex]) as GameObject;

                if(container == null)
                {//invalid prefab, stop
                    Debug.LogWarning("Failed to load prefab for console buttons");
                    // Returning here also skips RepositionItems and the forced update below, so
                    // buttons already added keep their unpositioned layout.
                    return;
                }

				SmartGlassConsole console = m_consoleList[i];

				UIBtnChangePanel button = container.GetComponent<UIBtnChangePanel>();

				button.Text = console.GetUiString(false, false);
				
				//center label
				LocalizedSpriteText st = button.transform.FindChild("control_text").GetComponent<LocalizedSpriteText>();
				st.IgnoreEmptyTag = true;
				st.Anchor = SpriteText.Anchor_Pos.Middle_Center;
				Vector3 loc = st.transform.localPosition;
				loc.x = 0;
				st.transform.localPosition = loc;
				
				// DelegateXBConnect reads this console back from Data and casts it when the button
				// is pressed.
				button.Data = console;
				button.AddValueChangedDelegate(DelegateXBConnect);
				
				
				// Add this button to the scroll list
				GameObject containerXB = new GameObject();
				UIListItemContainer listItem = containerXB.AddComponent<UIListItemContainer>();
				// Put this button onto the listItem container
				container.transform.parent = listItem.transform;
				container.transform.localPosition = Vector3.zero;
				m_ScrollList.AddItem(containerXB);
			}
			m_ScrollList.RepositionItems();
			EZGuiUtils.ForceScrollListUpdate(m_ScrollList);
			
		}
		
		private void bringinDelegate(EZTransition transition)
		{
			m_ScrollList.ForceRefreshDisplay(.001f);
		}

		private void DelegateXBConnect(IUIObject obj)
		{
			SmartGlassConsole data = (SmartGlassConsole)obj.Data;
			// The connection is started before the attempt panel is brought in for the same
			// console.
			StartUpController.Instance.connectToXbox(data);
			UILogic.getInstance().BringInConnectAttemptPanel(data);
		}
    }
}
