/*
 * Runs a one-time free-space check after a short delay and shows a Retry dialog when less than a
 * megabyte is free. Callers poll HasSufficientDiskSpace with the frame time until it returns true.
 * The Retry button rearms the check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace TelneTro
{
	public class DiskSpaceCheckController
	{
		const string	KEY_OS_THRESHOLDS = "OS Thresholds";
		const string	KEY_QUALITY_LIST = "Quality List";
		
		public enum		Level                      { LOW = 0, HIGH = 10 };
		
		DiskSpaceCheckController() {}
		
		static DiskSpaceCheckController sDiskSpaceCheckController = null;
		
		public  static DiskSpaceCheckController Instance
		{
			get
			{
				if ( sDiskSpaceCheckController == null )
				{
					sDiskSpaceCheckController = new DiskSpaceCheckController();
				}
				
				return sDiskSpaceCheckController;
			}
		}
		
		/// <summary>
		/// NOT_CHECKED counts down and then checks; INSUFFICENT_SPACE waits for Retry; AVAIL is
		/// final.
		/// </summary>
		enum			DiskSpace
						{
							DISK_SPACE_NOT_CHECKED,
							DISK_SPACE_INSUFFICENT_SPACE,
							DISK_SPACE_AVAIL
						}
		DiskSpace		m_diskCheckState = DiskSpace.DISK_SPACE_NOT_CHECKED;
		/// <summary>
		/// Seconds left before the check runs; set back to 0.5 by the Retry button.
		/// </summary>
		float			m_diskCheckRetryTimer = 0.5f;

		/// <summary>
		/// Bound to the dialog's Retry button: going back to NOT_CHECKED makes later polls count
		/// down half a second and check again.
		/// </summary>
		private void RetryDiskSpaceCallback()
		{
			m_diskCheckRetryTimer = 0.5f;
			m_diskCheckState = DiskSpace.DISK_SPACE_NOT_CHECKED;
		}

		/// <summary>
		/// Returns false while counting down, on the poll that runs the check and while space is
		/// short; it returns true only on polls after a passing check. For example, with deltaTime
		/// 0.2 the check runs on the third call (0.5 - 0.6 &lt; 0), and that call still returns
		/// false.
		/// </summary>
		public bool HasSufficientDiskSpace(float deltaTime)
		{
			if ( m_diskCheckState == DiskSpace.DISK_SPACE_NOT_CHECKED )
			{
				m_diskCheckRetryTimer -= deltaTime;
				
				if ( m_diskCheckRetryTimer < 0.0f )
				{
					long freeBytes = SmartGlassController.DeviceFreeBytes();
					
					// A negative free-byte count is treated as enough space.
					if ( freeBytes >= 0 && freeBytes < 1048576 ) // 1mb
					{
						UIGenericDialog.Instance.ShowDialog(
							UIGenericDialog.Instance.uiDialogPanelManager, // parentPanelManager
							UIGenericDialog.DialogLayout.DualTextSingleButton, // dialogLayout
							LocalizationManager.Instance.GetStringByTag( "NotEnoughSpace" ).ToUpper(), // primaryTextStr
							false, // forceCapitalizationOnPrimaryText
							LocalizationManager.Instance.GetStringByTag( "Button RETRY" ), // buttonLeftText
							RetryDiskSpaceCallback, // buttonLeftCallback
							null, // buttonRightText
							null, // buttonRightCallback
							null, // closeButtonCallback
							true, // dismissOnButton
							false, // useDimOutBackground
							LocalizationManager.Instance.GetStringByTag( "NotEnoughSpace_Description" ).Replace( "{0}", 1.ToString() ), // secondaryTextStr
							"ERROR"
						);
						m_diskCheckState = DiskSpace.DISK_SPACE_INSUFFICENT_SPACE;
					}
					else
					{
						m_diskCheckState = DiskSpace.DISK_SPACE_AVAIL;
					}
				}

				return false;
			}
			else if ( m_diskCheckState == DiskSpace.DISK_SPACE_INSUFFICENT_SPACE )
			{
				return false;
			}
			
			return true;
		}
	}
}
