/*
 * Moves its own GameObject once, at Awake or OnEnable as chosen, when the build matches the
 * selected platform. It either overwrites the local position with fixed values or adds offsets to
 * the world position. runAdjustment is the shared entry point: each subclass override makes its
 * own change, then calls this base version, which moves the object and by default removes the
 * component.
 */
using System;
using TelneTro;
using UnityEngine;

namespace TelneTro
{
	public class UIAdjuster : MonoBehaviour
	{
		public When adjustWhen;
		
		public Platform adjustForPlatform = Platform.PHONE;
		
		public bool destroyAdjusterAfter = true;
		
		public float xOffset;
		
		public float yOffset;
		
		public float zOffset;
		
		public bool useSetPosition;
		
		public float setX;
		
		public float setY;
		
		public float setZ;
		
		private void Awake()
		{
			if (this.adjustWhen == When.AWAKE)
			{
				this.runAdjustment();
			}
		}
		
		private void OnEnable()
		{
			if (this.adjustWhen == When.ON_ENABLE)
			{
				this.runAdjustment();
			}
		}
		
		protected bool shouldDoAdjustment()
		{
			switch (this.adjustForPlatform)
			{
				case Platform.ALL:
				{
					return true;
				}
				case Platform.PHONE:
				{
					if (BuildInfo.IsPhoneBuild())
					{
						return true;
					}
					break;
				}
				case Platform.TABLET:
				{
					if (BuildInfo.IsTabletBuild())
					{
						return true;
					}
					break;
				}
			}
			return false;
		}
		
		protected virtual void runAdjustment()
		{
			if (this.shouldDoAdjustment())
			{
				if (this.useSetPosition)
				{
					// Fixed values are applied in local space, while the offsets below are added
					// in world space.
					Vector3 localPos = base.gameObject.transform.localPosition;
					localPos.x = this.setX;
					localPos.y = this.setY;
					localPos.z = this.setZ;
					base.transform.localPosition = localPos;
				}
				else
				{
					Vector3 worldPos = base.gameObject.transform.position;
					worldPos.x += this.xOffset;
					worldPos.y += this.yOffset;
					worldPos.z += this.zOffset;
					base.transform.position = worldPos;
				}
			}
			// This runs even when the platform check failed, so an adjuster for another platform
			// is still removed.
			if (this.destroyAdjusterAfter)
			{
				UnityEngine.Object.Destroy(this);
			}
		}
		public enum When
		{
			AWAKE,
			
			ON_ENABLE
		}
		public enum Platform
		{
			ALL,
			
			PHONE,
			
			TABLET
		}
	}
}
