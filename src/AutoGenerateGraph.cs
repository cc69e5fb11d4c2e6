/*
 * Builds a navigation graph of GraphPoint objects standing on top of every GroundPlatform in the
 * scene, then links points that lie close enough to reach one another. GenerateGraph runs the
 * steps in a fixed order: clear old points, place points along each platform's top edge, delete
 * points buried in ground, merge points that nearly touch, link by jump width and height, then
 * drop links that pass over another point on the same level. Each step re-reads the scene with
 * FindObjectsOfType rather than keeping a list. Tuning values and the point prefab come from a
 * GraphPrefabs component on the same object, and point names come from the shared numberGraphPoint
 * counter.
 */
using System.Collections.Generic;
using UnityEngine;

public class AutoGenerateGraph: MonoBehaviour
{
	/// <summary>
	/// Running count used to name points GP_1, GP_2 and so on; ClearGraph resets it and both
	/// creation methods increment it.
	/// </summary>
	private int numberGraphPoint;
	/// <summary>
	/// When true, evenly spaced points are placed along each platform; when false, two edge points
	/// plus raycast-based extras are placed instead. Nothing in this class changes it from true.
	/// </summary>
	private bool needMorePoints=true;

	private void Start()
	{
		RemoveNullLinks();
	}
	
	/// <summary>
	/// Drops links whose target is null, as happens once that point's object has been destroyed.
	/// After one removal it restarts the whole scan, because a List cannot be changed while foreach
	/// walks it; the return keeps the outer loops from resuming on the changed list.
	/// </summary>
	private void RemoveNullLinks()
	{
		GraphPoint[] graphPoints=FindObjectsOfType<GraphPoint>();
		foreach (GraphPoint graph in graphPoints)
		{
			foreach (LinkInfo linkInfo in graph.linkPoints)
			{
				if(linkInfo.linkPoint==null)
				{
					graph.linkPoints.Remove(linkInfo);
					RemoveNullLinks();
					return;
				}
			}
		}
	}
	/// <summary>
	/// Points are merged before links are made, so no link refers to a point that later gets
	/// destroyed, and pruning runs last because it needs the full link set.
	/// </summary>
	public void GenerateGraph()
	{
		ClearGraph();
		GeneratePoints();
		RemovedContactPoints();
		UnionContactPoints();
		GenerateLinks();
		RemoveIntersectLinks();
	}

	/// <summary>
	/// Destroys every active GraphPoint in the scene, not only children of this object.
	/// DestroyImmediate makes the removal take effect at once, which also works in the editor
	/// outside play mode.
	/// </summary>
	public void ClearGraph()
	{
		numberGraphPoint=0;
		GraphPoint[] graphPoints=FindObjectsOfType<GraphPoint>();
		foreach (GraphPoint graph in graphPoints)
		{
			if (graph && graph.gameObject)
			{
				DestroyImmediate(graph.gameObject);
			}		
		}	
	}

	private void GeneratePoints()
	{
		GroundPlatform[] groundPlatforms=FindObjectsOfType<GroundPlatform>();
		GraphPrefabs graphPrefabs = GetComponent<GraphPrefabs>();
		foreach (GroundPlatform groundPlatform in groundPlatforms)
		{
			BoxCollider2D boxCollider2D=groundPlatform.GetComponent<BoxCollider2D>();
			if (boxCollider2D)
			{
				// Uses the collider's unscaled size, or the sprite's size when the collider
				// auto-tiles to it; the platform's scale and rotation are not applied to the
				// offsets below.
				Vector2 size = boxCollider2D.size;
				if(boxCollider2D.autoTiling)
				{
					SpriteRenderer spriteRenderer = boxCollider2D.GetComponent<SpriteRenderer>();
					if (spriteRenderer)
					{
						size = spriteRenderer.size;
					}
				}
				// Platforms narrower than one unit get a single point at the centre of their top
				// edge.
				if (size.x < 1)
				{
					CreateGraphPoint(groundPlatform.transform.position+new Vector3(0, Mathf.Abs(size.y)/2,0));
				}
				else
				{
					float left = -size.x/2+graphPrefabs.borderCreatePoint;
					float right = size.x/2-graphPrefabs.borderCreatePoint;
					float height = Mathf.Abs(size.y/2);
					if (needMorePoints)
					{
						float stepSize=1.5f;
						// Rounds the span up to a whole number of steps of at most 1.5, then
						// shrinks the step to fit exactly. Example: a span of 4 gives
						// (int)(2.667+0.999)=3 steps of about 1.333, and the inclusive loop places
						// 4 points from left to right.
						int numberCount=(int)((right-left)/stepSize+0.999f);
						stepSize = (right-left)/numberCount;
						for (int index = 0; index <= numberCount; index++)
						{
							CreateGraphPoint(groundPlatform.transform.position+new Vector3(left+index*stepSize, height,0));
						}
					}
					else
					{
						GraphPoint graphPoint1=CreateGraphPoint(groundPlatform.transform.position+new Vector3(left, height,0));
						GraphPoint graphPoint2=CreateGraphPoint(groundPlatform.transform.position+new Vector3(right, height,0));
						CheckAddedPointsBetween2Points(graphPoint1,graphPoint2);
					}
				}
			}

		}

		GraphPoint[] finalPoints = FindObjectsOfType<GraphPoint>();
		Debug.Log("count points = " + finalPoints.Length);
	}

	/// <summary>
	/// Tests every ordered pair, so each close pair is visited twice and LinkPoint is called twice
	/// in each direction. A link needs a straight-line distance under maxJumpWidth and a height
	/// difference under maxJumpHeight; ground between the points is not checked here.
	/// </summary>
	private void GenerateLinks()
	{
		GraphPrefabs graphPrefabs = GetComponent<GraphPrefabs>();
		GraphPoint[] graphPoints=FindObjectsOfType<GraphPoint>();
		foreach (GraphPoint graph1 in graphPoints)
		{
			foreach (GraphPoint graph2 in graphPoints)
			{
				if (graph1 != graph2 && Vector2.Distance(graph1.transform.position, graph2.transform.position)<graphPrefabs.maxJumpWidth)
				{
					if (Mathf.Abs(graph1.transform.position.y - graph2.transform.position.y) < graphPrefabs.maxJumpHeight)
					{
						graph1.LinkPoint(graph2);
						graph2.LinkPoint(graph1);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Deletes p when ground overlaps a small circle 0.3 above it, the same test
	/// RemovedContactPoints applies to all points.
	/// </summary>
	private void TryRemovePoint(GraphPoint p)
	{
		GraphPrefabs graphPrefabs = GetComponent<GraphPrefabs>();
		Vector2 point=new Vector2(p.transform.position.x,p.transform.position.y+0.3f);
		bool collider=Physics2D.OverlapCircle(point,0.1f, graphPrefabs.groundLayerMask);
		if (collider)
		{
			DestroyImmediate(p.gameObject);
		}
	}
	
	/// <summary>
	/// Replaces two points closer than 0.5 with one at their midpoint; unlike UnionContactPoints it
	/// ignores the height difference.
	/// </summary>
	private void TryMiddlePoint(GraphPoint p1,GraphPoint p2)
	{
		
		if (Vector2.Distance(p1.transform.position, p2.transform.position) < 0.5f)
		{
			CreateGraphPoint((p1.transform.position+p2.transform.position)/2);
			DestroyImmediate(p1.gameObject);
			DestroyImmediate(p2.gameObject);
		}
	}

	/// <summary>
	/// Casts along the ground layer 0.1 above the line between p1 and p2, in both directions. Each
	/// forward hit adds a point borderCreatePoint before the obstacle, and each backward hit adds
	/// one borderCreatePoint past it, all at p1's height. When needMorePoints is false, every pair
	/// in the list with a clear ray between them is linked both ways.
	/// </summary>
	private void CheckAddedPointsBetween2Points(GraphPoint p1, GraphPoint p2)
	{
		GraphPrefabs graphPrefabs = GetComponent<GraphPrefabs>();
		Vector2 point1=new Vector2(p1.transform.position.x,p1.transform.position.y+0.1f);
		Vector2 point2=new Vector2(p2.transform.position.x,p2.transform.position.y+0.1f);
		List<GraphPoint> listPoints = new();
		listPoints.Add(p1);
		listPoints.Add(p2);
		RaycastHit2D[] hitsForward = Physics2D.RaycastAll(point1,point2-point1,Vector2.Distance(point1,point2), graphPrefabs.groundLayerMask);
		foreach (RaycastHit2D raycastHit2D in hitsForward)
		{
			GraphPoint graphPoint=CreateGraphPoint(new Vector3(raycastHit2D.point.x-graphPrefabs.borderCreatePoint,p1.transform.position.y,0));
			listPoints.Add(graphPoint);
		}
		RaycastHit2D[] hitsBack = Physics2D.RaycastAll(point2,point1-point2,Vector2.Distance(point1,point2), graphPrefabs.groundLayerMask);
		foreach (RaycastHit2D raycastHit2D in hitsBack)
		{
			GraphPoint graphPoint=CreateGraphPoint(new Vector3(raycastHit2D.point.x+graphPrefabs.borderCreatePoint,p1.transform.position.y,0));
			listPoints.Add(graphPoint);
		}
		if(!needMorePoints)
		{
			foreach (GraphPoint graph1 in listPoints)
			{
				foreach (GraphPoint graph2 in listPoints)
				{
					if (graph1 != graph2 )
					{
						Vector2 point3=new Vector2(graph1.transform.position.x,graph1.transform.position.y+0.1f);
						Vector2 point4=new Vector2(graph2.transform.position.x,graph2.transform.position.y+0.1f);
						if (Physics2D.Raycast(point3,point4-point3,Vector2.Distance(point3,point4), graphPrefabs.groundLayerMask).collider==null)
						{
							graph1.LinkPoint(graph2);
							graph2.LinkPoint(graph1);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Deletes points whose spot 0.3 above is inside ground, such as points covered by another
	/// platform. After each deletion it restarts with a fresh scene query, since the held array
	/// still contains the destroyed object.
	/// </summary>
	private void RemovedContactPoints()
	{
		GraphPoint[] graphPoints=FindObjectsOfType<GraphPoint>();
		foreach (GraphPoint graph in graphPoints)
		{
			GraphPrefabs graphPrefabs = GetComponent<GraphPrefabs>();
			Vector2 point=new Vector2(graph.transform.position.x,graph.transform.position.y+0.3f);
			bool collider=Physics2D.OverlapCircle(point,0.1f, graphPrefabs.groundLayerMask);
			if (collider)
			{
				DestroyImmediate(graph.gameObject);
				RemovedContactPoints();
				break;
			}
		}
	}
	
	/// <summary>
	/// Merges any two points within 0.1 vertically and under 0.5 apart into one point at their
	/// midpoint, then restarts so the new point can merge again. Example: (2,1) and (2.4,1.05)
	/// become one point at (2.2,1.025).
	/// </summary>
	private void UnionContactPoints()
	{
		GraphPoint[] graphPoints=FindObjectsOfType<GraphPoint>();
		foreach (GraphPoint graph1 in graphPoints)
		{
			foreach (GraphPoint graph2 in graphPoints)
			{
				if (graph1 != graph2)
				{
					if (Mathf.Abs(graph1.transform.position.y - graph2.transform.position.y) < 0.1f && Vector2.Distance(graph1.transform.position,graph2.transform.position)<0.5f)
					{
						Vector3 posOfMiddle=(graph1.transform.position+graph2.transform.position) / 2 ;
						DestroyImmediate(graph1.gameObject);
						DestroyImmediate(graph2.gameObject);
						CreateGraphPoint(posOfMiddle);
						UnionContactPoints();
						return;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// True only when neither the segment from pJump to p2 nor the one from pJump to p3 hits
	/// ground.
	/// </summary>
	private bool IsRaycastJumpPoint(Vector2 pJump,Vector2 p2,Vector2 p3)
	{
		GraphPrefabs graphPrefabs = GetComponent<GraphPrefabs>();
		RaycastHit2D raycastHit2D= Physics2D.Raycast(pJump,p2-pJump,Vector2.Distance(p2,pJump), graphPrefabs.groundLayerMask);
		RaycastHit2D raycastHit2DRight= Physics2D.Raycast(pJump,p3-pJump,Vector2.Distance(p3,pJump), graphPrefabs.groundLayerMask);
		if (raycastHit2D.collider == null && raycastHit2DRight.collider == null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// New points are parented to this object and named GP_ plus the counter.
	/// </summary>
	private GraphPoint CreateGraphPoint(Vector3 position)
	{
		numberGraphPoint++;
		GraphPrefabs graphPrefabs = GetComponent<GraphPrefabs>();
		GraphPoint gp=Instantiate(graphPrefabs.prefabGraphPoint,transform) ;
		gp.transform.position = position;
		gp.gameObject.name = "GP_" + numberGraphPoint;
		return gp;
	}
	
	

	
	/// <summary>
	/// Removes a link from graph1 when some third point lies within the link's x range and within
	/// 0.1 of both ends' heights, so on a flat run only links between neighbours survive. Example:
	/// with A(0,0), B(1.3,0) and C(2.6,0), the A to C link is dropped because B lies between them.
	/// The test is symmetric, so the reverse link is dropped when its owner is scanned. The scan
	/// restarts after each removal because linkPoints is being enumerated.
	/// </summary>
	private void RemoveIntersectLinks()
	{
		GraphPoint[] graphPoints=FindObjectsOfType<GraphPoint>();
		foreach (GraphPoint graph1 in graphPoints)
		{
			foreach (LinkInfo linkInfo in graph1.linkPoints)
			{
				Vector2 p1=graph1.transform.position;
				Vector2 p2=linkInfo.linkPoint.transform.position;
				foreach (GraphPoint graph2 in graphPoints)
				{
					if (graph1 != graph2 && graph2 != linkInfo.linkPoint)
					{
						Vector2 p3=graph2.transform.position;
						if (p3.x >= Mathf.Min(p1.x, p2.x) && p3.x <= Mathf.Max(p1.x, p2.x) )
						{
							if (Mathf.Abs(p3.y - p1.y) < 0.1f &&
							    Mathf.Abs(p3.y - p2.y) < 0.1f)
							{
								graph1.UnlinkPoint(linkInfo.linkPoint);
								RemoveIntersectLinks();
								return;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Also advances the counter, so later automatic names skip that number.
	/// </summary>
	public GraphPoint CreateGraphPointWithName(string name,Vector3 position)
	{
		numberGraphPoint++;
		GraphPrefabs graphPrefabs = GetComponent<GraphPrefabs>();
		GraphPoint gp=Instantiate(graphPrefabs.prefabGraphPoint,transform) ;
		gp.transform.position = position;
		gp.gameObject.name = name;
		return gp;
	}
	
	/// <summary>
	/// Returns the first point found with that name, or null when none matches.
	/// </summary>
	public GraphPoint GetGraphPoint(string name)
	{
		GraphPoint[] graphPoints=FindObjectsOfType<GraphPoint>();
		foreach (GraphPoint graphPoint in graphPoints)
		{
			if (graphPoint.name == name)
			{
				return graphPoint;
			}
		}
		return null;
	}

}
