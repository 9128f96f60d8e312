using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shrinks a line along its vertex path, from the far end back to vertex 0, over the time given to
/// StartUncover.
/// </summary>
public class UILinesMaskScript : MonoBehaviour {

    public int numberOfVerticies;
    private LineRenderer lineRenderer;
	public string lineRendererVertexParentName = "LineRendererMaskGroup/v";
	List<Transform> lineRendererTransformList = new List<Transform>();
	List<float> perimeterCumulativeRanges = new List<float>();
	List<float> perimeterSectionRanges = new List<float>();
	private float uncoverTime = 0;
	private float totalUncoverTime;
	private float totalPerimeter = 0;


	void Start () 
	{
		lineRenderer = GetComponent<LineRenderer>();
		lineRenderer.SetVertexCount(numberOfVerticies);
		
		//get line renderer corner vertex transforms
		for (int i = 0; i < numberOfVerticies; i++) 
		{
			GameObject vertexObj = GameObject.Find(lineRendererVertexParentName + i);

			if(vertexObj != null)
			{
				lineRendererTransformList.Add(vertexObj.transform);
			}
			else
			{
				Debug.LogWarning("Could not find Line Renderer Mask object with name " + lineRendererVertexParentName + i);
			}
		}

		//set line vertex positions and store line section dimension locations
		for (int i = 0; i < lineRendererTransformList.Count; i++) 
		{
			//set initial positions
			lineRenderer.SetPosition(i, lineRendererTransformList[i].position - Vector3.forward);

			//calculate initial perimeter range values
			if(i == 0)
			{//first (no distance)
				// Vertex 0 adds no length, so cumulative entry i is the path length from vertex 0
				// to vertex i.
				perimeterSectionRanges.Add(0f);
			}
			else
			{//distance from previous vertex
				perimeterSectionRanges.Add(Vector3.Distance(lineRendererTransformList[i - 1].position, lineRendererTransformList[i].position));
			}

			//increment total distance
			totalPerimeter += perimeterSectionRanges[i];
			
			//add cumulative addition of all perimeter sections to date
			perimeterCumulativeRanges.Add(totalPerimeter);
		}
	}
	
	void Update () 
	{
		// Runs only after StartUncover; once the time reaches 0, this frame draws zero length and
		// later frames do nothing.
		if(uncoverTime > 0)
		{
			//decrement remaining time
			uncoverTime -= Time.deltaTime;

			//ensure sensible value
			if(uncoverTime <= 0)
			{
				uncoverTime = 0;
			}
			
			//determine overall current perimeter distance
			float currentDistance = totalPerimeter * (uncoverTime / totalUncoverTime);
			
			//determine last section to keep
			int lastSectionNum = 0;

			// Strict comparison: at distance 10, only cumulative 0 is passed, so lastSectionNum is
			// 0.
			for (int i = 0; i < perimeterCumulativeRanges.Count; i++) 
			{
				if(currentDistance > perimeterCumulativeRanges[i])
				{
					lastSectionNum = i;
				}
			}

			//remove unwanted sections
			lineRenderer.SetVertexCount(lastSectionNum + 2);

			//find distance remaining in this final section
			float excessDist = perimeterCumulativeRanges[lastSectionNum + 1] - currentDistance;

			//determine distance percentage distance along current section
			float interPercent = 1 - (excessDist / perimeterSectionRanges[lastSectionNum + 1]);

			//set last point
			lineRenderer.SetPosition(lastSectionNum + 1 , Vector3.Lerp(lineRendererTransformList[lastSectionNum].position, lineRendererTransformList[lastSectionNum + 1].position , interPercent) - Vector3.forward);
		}
	}

	public void StartUncover(float totalUncoverTimeParam)
	{
		uncoverTime = totalUncoverTimeParam;
		totalUncoverTime = totalUncoverTimeParam;
	}
}
