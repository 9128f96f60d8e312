/*
 * Animates one entry of a cascading menu tree: the item slides toward a destination, grows a
 * horizontal connector line, and stretches its parent's vertical line down to the lowest child
 * that has moved. Movement starts through moveTo or moveToTimer. moveToTimer hides the child of a
 * collapsed parent and releases it after a countdown that pauses while the parent is still moving.
 * Positions ease by a fixed fraction per frame and snap into place within destinationSnapDistance.
 */
using UnityEngine;
using System.Collections.Generic;

public class CascadeMenuItem : MonoBehaviour {

	public int id;
	public string itemName = string.Empty;
	public List<CascadeMenuItem> subItems = new List<CascadeMenuItem>();
	public CascadeMenuItem parentItem;
	public bool isButtonActive = true;
	public bool isButtonExpanded = true;
	private bool wasButtonExpanded = false;

	public int orderIndex;

	private UIBtnChangePanel thisBtn;

	bool moving = false;
	bool parentMovingHalt = false;
	/// <summary>
	/// Index of the child that last stretched this item's vertical line; children extend the line
	/// only from this index onward, and it resets to 0 when a child starts a move.
	/// </summary>
	public int lastChildIndex;

	public Vector3 moveToDestination = Vector3.zero;
	bool firstMove = true;
	public bool movementFinished = true;
	
	private float horizontalOffset = .49f; // global to make sure everything snaps to the same positions.
	private float verticalOffset = -.87f;

	private float verticalLineOffset = -0.013f; // this is to let some space for the lines to bounce around without obscuring the buttons 


	public LineRenderer horizontalLine;
	private float horizontalPosition;
	private float horizontalLineAnimRate = .8f;
	
	public LineRenderer verticalLine;
	private float verticalPosition;
	private float verticalFinalOffset;

	public float verticalMultiplier;

	private float animationTimer;

	private float buttonAnimRate = .25f;
	private float buttonCascadeAppearanceRate = .1f;
	private float halfButtonHeight = .32f;
	// This should be enough to snap us the last little bit to the finished line rest spot when we're within it, stop calculations when done.
	private float destinationSnapDistance = .02f;
	
	
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () 
	{
		// Keeps wasButtonExpanded equal to isButtonExpanded; moveToTimer reads this copy on the
		// parent to decide whether a child should hide and wait.
		if(!isButtonExpanded && wasButtonExpanded)
		{
			wasButtonExpanded = false;
		}
		else if(isButtonExpanded && !wasButtonExpanded)
		{
			wasButtonExpanded = true;
		}

		if(parentItem != null)
		{
			if(parentItem.movementFinished == true)
			{
				parentMovingHalt = false;
			}
			else
			{
				parentMovingHalt = true;
			}
		}

		// The moveToTimer countdown runs only while the parent is still; once it drops below zero
		// the item starts moving and becomes visible on that frame.
		if(animationTimer >= 0 && !parentMovingHalt)
		{
			animationTimer -= Time.deltaTime;

			if(animationTimer < 0 && !parentMovingHalt)
			{
				moving = true;
				firstMove = true;
			}
		}


		if(moving == true)
		{
			// Moves a quarter of the remaining distance each frame, so a target 1 unit away is
			// 0.75 away after one frame and 0.5625 after two; the snap check below finishes the
			// move.
			transform.localPosition = Vector3.Lerp(transform.localPosition, moveToDestination, buttonAnimRate);

			if(parentItem != null && parentItem.verticalLine != null)
			{
				if(firstMove)
				{
					parentItem.lastChildIndex = 0;
				}

				// A moving child whose countdown has ended, at or past lastChildIndex, pulls the
				// parent's vertical line down to its own position.
				for(int i = 0; i < parentItem.subItems.Count; i++)
				{
					if(i >= parentItem.lastChildIndex && (parentItem.subItems[i] == this ) && (animationTimer <= 0))
					{
						parentItem.lastChildIndex = i;
						parentItem.lastChildMovingVerticalLine(this.transform.position);
						
					}

				}

			}


			if(horizontalLine != null)
			{
				if(isButtonActive)
				{
					horizontalLine.gameObject.SetActive(true);
					// The line closes 80 percent of the remaining gap to its 0.49 length each
					// frame; an inactive item collapses and hides it instead.
					horizontalPosition = Mathf.Lerp(horizontalPosition, horizontalOffset, horizontalLineAnimRate);
					horizontalLine.SetPosition(1, new Vector3(horizontalPosition, 0, 0));
				}
				else
				{
					horizontalPosition = 0;
					horizontalLine.SetPosition(1, Vector3.zero);
					horizontalLine.gameObject.SetActive(false);
				}

			}

			if(verticalLine != null)
			{
				if(isButtonActive && isButtonExpanded)
				{
					verticalLine.gameObject.SetActive(true);


				}
				else
				{
					verticalPosition = 0;

					verticalLine.SetPosition(1, Vector3.zero);
					verticalLine.gameObject.SetActive(false);
				}
			}


			if(Vector3.Distance(transform.localPosition, moveToDestination) < destinationSnapDistance)
			{
				// Set as soon as the item itself is close, even while its lines are still
				// settling, which lets waiting children resume.
				movementFinished = true;
				bool verticalDone = false;
				bool horizontalDone = false;


				if(horizontalLine != null)
				{
					if(Mathf.Abs(horizontalPosition - horizontalOffset) < destinationSnapDistance)
					{
						horizontalLine.SetPosition(1, new Vector3(horizontalOffset, 0, 0));
						horizontalDone = true;
					}
				}
				else
				{
					horizontalDone = true;
				}

				if(verticalLine != null)
				{
					if(Mathf.Abs(verticalPosition - verticalFinalOffset) < destinationSnapDistance)
					{
						verticalDone = true;
					}
				}
				else
				{
					verticalDone = true;
				}

				if(verticalDone && horizontalDone)
				{
					transform.localPosition = moveToDestination;
					moving = false;
					firstMove = true;
					// Stop animating the strings, they have caught up to their intended resting positions.

					// once we've finally set ourselves into place, if we've also been lagging with our vertical stuff, set the parent's last active vertical position.
					if(parentItem != null && parentItem.verticalLine != null)
					{
						// Only the last child in the list sets the parent's vertical line one
						// final time, so the line ends at the bottom child.
						if(parentItem.subItems[parentItem.subItems.Count - 1] == this)
						{
							parentItem.lastChildMovingVerticalLine(this.transform.position);
						}
					}
				}
			}
			else
			{
				movementFinished = false;
			}

			if(firstMove)
			{
				setButtonVisibility(true);
				firstMove = false;
			}
		}
	}



	public void lastChildMovingVerticalLine(Vector3 childPos)
	{
		// The length is the child's height below the line's origin; a child above the origin (a
		// positive value) leaves the line unchanged.
		verticalPosition = childPos.y - verticalLine.transform.position.y;

		if(verticalPosition < 0)
		{
			verticalLine.SetPosition(1, new Vector3(0, verticalPosition + verticalLineOffset, 0));
		}
	}

	public void moveTo(Vector3 destination)
	{
		animationTimer = -1f;
		moving = true;
		moveToDestination = destination;
	}

	public void setVerticalMultiplier(float newMultiplier)
	{	
		verticalMultiplier = newMultiplier;
		// With multiplier 3: -0.87 * 3 + 0.32 = -2.29, the length at which the vertical line
		// counts as settled.
		verticalFinalOffset = verticalOffset * verticalMultiplier + halfButtonHeight;
	}

	public void moveToTimer(Vector3 destination, float countdown)
	{
		bool shouldHideAndWait = false;

		// A child of a parent that was collapsed on its last Update starts hidden, one unit above
		// its target, and appears after about countdown * 0.1 seconds; for example, a countdown of
		// 4 waits 0.4 seconds.
		if(parentItem != null && parentItem.wasButtonExpanded == false)
		{
			shouldHideAndWait = true;
		}

		if(shouldHideAndWait)
		{
			// hide the whole button for a little while - as we hide it - we move it incrementally closer to the intended destination..
			transform.localPosition = destination + Vector3.up;
			moveToDestination = destination;

			animationTimer = countdown * buttonCascadeAppearanceRate;
			setButtonVisibility(false);
			moving = false;

		}
		else
		{
			animationTimer = -1f;
			moving = true;
			moveToDestination = destination;
		}
		
	}

	public void resetPosition()
	{
		verticalPosition = 0;
		horizontalPosition = 0;

		if(verticalLine != null)
		{
			verticalLine.SetPosition(1, Vector3.zero);
		}

		if(horizontalLine != null)
		{
			horizontalLine.SetPosition(1, Vector3.zero);
		}

		transform.localPosition = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);
	}

	void setButtonVisibility(bool isVisible)
	{
		// Needs a Renderer on this object; every direct child is switched on or off along with it.
		renderer.enabled = isVisible;
		
		foreach(Transform child in transform)
		{
			child.gameObject.SetActive(isVisible);
		}
	}
}
