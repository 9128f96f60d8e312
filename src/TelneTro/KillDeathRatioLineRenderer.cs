using UnityEngine;

namespace TelneTro
{    
    /// <summary>
    /// Draws graphPoints as a polyline. graph, graphPoints and m_shouldDraw are static, so every
    /// instance shares the same data.
    /// </summary>
    public class KillDeathRatioLineRenderer : MonoBehaviour
    {
        private const int NUM_INTERVALS = 9; // Arbitrary number, a multiple of 3 generally looks better on a line graph like this
        private const float LEFT_EDGE_PADDING = 0.05f;
        private const float RIGHT_EDGE_PADDING = 0.05f;

        private const float TOP_BOTTOM_PADDING = 0.05f;

        private static LineRenderer graph;
        private static float[] graphPoints;

        public float m_StartXPosition;
        public float m_StartYPosition;
        public Material lineMaterial;

        private float vertexOffset = 0.025f;
        private float m_maxLineWidth = 9;
        private float m_maxLineHeight = 1.55f;
    
        /// <summary>
        /// This flag is never cleared, so once a draw has been deferred, every later OnEnable of
        /// any instance redraws.
        /// </summary>
        private static bool m_shouldDraw = false;
        void OnEnable()
        {
            if( m_shouldDraw == true )
            {
                RedrawGraph();
            }
        }

        public void SetMaxWidthAndHeight( float maxWidth, float maxHeight)
        {
            m_maxLineWidth = maxWidth;
            m_maxLineHeight = maxHeight;
        }

        private void RedrawGraph()
        {
            // Needs at least two points, since the vertex count is 2 * numPoints - 2.
            int numPoints = graphPoints.Length;
            graph = gameObject.GetComponent<LineRenderer>();
            if( graph == null )
            {
                graph = gameObject.AddComponent( "LineRenderer" ) as LineRenderer;
            }

            {
                // (2 * numPoints) - 2, since we're storing each vertex that we clamp to the vertexOffset
                // so we won't see three verts in a perfectly straight line
                graph.SetVertexCount(2 * numPoints - 2);

                // Uses the padding constants as the start and end widths of the line.
                graph.SetWidth(LEFT_EDGE_PADDING,RIGHT_EDGE_PADDING);
                graph.SetColors(Color.blue, Color.blue);
                graph.useWorldSpace = false;
                graph.renderer.material = lineMaterial;

                float maxVal = 0;
                float minVal = 1000;
                for (int i = 0; i < numPoints; ++i)
                {
                    if( graphPoints[i] > maxVal )
                    {
                        maxVal = graphPoints[i];
                    }

                    if( graphPoints[i] < minVal )
                    {
                        minVal = graphPoints[i];
                    }
                }

                float maxPointHeight = 1.0f;
                // The usable height is 1.55 - 0.05 = 1.5. With maxVal 3 this divisor becomes 2, so
                // 3 maps to 1.5, while values up to 1.5 are drawn unscaled.
                if(maxVal > (m_maxLineHeight - TOP_BOTTOM_PADDING))
                {
                    // scale the y values by the max height, so we don't map off the edge of the screen
                    maxPointHeight = maxVal / (m_maxLineHeight - TOP_BOTTOM_PADDING);
                }
    
                float distanceBetweenPoints = m_maxLineWidth / NUM_INTERVALS;
                // With 10 points or fewer the spacing stays at width / 9, which is 1 for width 9.
                // With more, the points span the full width: 12 points give 9 / 11.
                if (numPoints > 10 )
                {
                    // distance between points base on the number of points if greater than NUM_INTERVALS
                    distanceBetweenPoints = m_maxLineWidth / (numPoints - 1);
                }

                float xPos = m_StartXPosition;

                int iCounter = 0;
                // Point 0 becomes vertex 0, an interior point i becomes vertices 2i-1 and 2i, and
                // the last point becomes vertex 2n-3. For 4 points that is 0, 1-2, 3-4, 5.
                for (int i = 0; i < numPoints; ++i )
                {
                    // 2*i since we're storing vertices and positions, and positions are by on second level of indexing
                    iCounter = 2 * i;

                    // scaley values by the maximum value, so the maximum value will be the max height
                    float yPos = graphPoints[i] / maxPointHeight;
                    Vector3 vertex = Vector3.zero;
                     // set start position vertex for this line segment
                    if( i == 0)
                    {
                        // The first vertex is pulled in by LEFT_EDGE_PADDING and the last by
                        // RIGHT_EDGE_PADDING.
                        graph.SetPosition(iCounter, new Vector3(xPos + LEFT_EDGE_PADDING, yPos + m_StartYPosition, -1) );
                    }
                    else if( i < numPoints - 1)
                    {
                        // set end point vertex for this line segment
                        Vector3 leftPoint = new Vector3 (xPos - distanceBetweenPoints ,  graphPoints[i - 1] / maxPointHeight , -1);
                        // The neighbours leave out m_StartYPosition, which is harmless because
                        // only their difference is used.
                        Vector3 rightPoint = new Vector3(xPos + distanceBetweenPoints, graphPoints[i + 1] / maxPointHeight, -1);

                        // clamp distance from left to right points
                        vertex = Vector3.ClampMagnitude(rightPoint - leftPoint, vertexOffset);
                        // Each interior point is split into two vertices straddling it along the
                        // neighbour-to-neighbour direction, at most vertexOffset apart, which
                        // bevels the corner.
                        graph.SetPosition(iCounter - 1, new Vector3(xPos, yPos + m_StartYPosition, -1) - 0.50f * vertex );
                        graph.SetPosition(iCounter, new Vector3(xPos, yPos + m_StartYPosition, -1) + 0.50f * vertex );
                    }
                    else
                    {
                        // set end position vertex for this line segment
                        graph.SetPosition(iCounter - 1, new Vector3(xPos - RIGHT_EDGE_PADDING,yPos + m_StartYPosition, -1));
                    }
                    xPos += distanceBetweenPoints;
                }
            }
        }

        public void DrawGraph(float[] points)
        {
            graphPoints = points;
            // only redraw graph if we've been enabled, otherwise OnEnable will redraw the graph
            if(enabled == true)
            {
                RedrawGraph();
            }
            else
            {
                m_shouldDraw = true;
            }
        }
    }
}
