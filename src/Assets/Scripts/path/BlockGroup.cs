/*
 * Treats its child box colliders as a ring of waypoints in child order and builds a path between
 * two of them, going forward or backward around the ring. GetPath measures both directions with
 * GetRightPath and GetLeftPath, then collects waypoint positions in the chosen direction, ending
 * at toPos. Both colliders must be children. Each walk stops only at toCollider or, when
 * measuring, at a waypoint at or beyond ±100 on x or y.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlockGroup : MonoBehaviour {

	// Use this for initialization
	public float totalDistance=0f;
	private List<BoxCollider> colliders = new List<BoxCollider>();
	private int count;
	void Start () {
		count = transform.GetChildCount();
		for(int i =0;i<count;i++)
		{
			BoxCollider target = transform.GetChild(i).GetComponent<BoxCollider>();
			totalDistance += target.size.x;
			colliders.Add(target);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	

	public List<Vector3> GetPath(Vector3 fromPos,Vector3 toPos,BoxCollider  fromCollider,BoxCollider toCollider)
	{
		float leftLength = GetLeftPath(fromPos,toPos,fromCollider,toCollider);
		float rightLength =GetRightPath ( fromPos, toPos, fromCollider, toCollider);
		// A length of -1 marks a direction that reached an out-of-range waypoint. The forward walk
		// is kept unless it failed, or unless both succeeded and the backward one is shorter.
		int flag =1;
		if(leftLength==-1)
		{
			flag=1;
		}
		if(rightLength==-1)
		{
			flag =-1;
		}
		if(leftLength>0&&rightLength>0)
		{
			if(leftLength<rightLength)
			{
				flag =-1;
			}
		}
		List<Vector3> path = new List<Vector3>();
		int index = colliders.IndexOf(fromCollider);
		if(flag>0)
		{
			while(true)
			{
				if(colliders[index]==toCollider)
				{
					path.Add(toPos);
					
					return path;
				}
				index ++;
				if(index==count)
				{
					index =0;
				}
				path.Add(colliders[index].transform.position);
			}
			
		}
		else
		{
			
			// Unlike the forward walk, this one adds the current collider's position before
			// stepping, so the list starts with fromCollider's own position. With four children,
			// going from 1 to 3 gives pos1, pos0, toPos, while going forward gives pos2, pos3,
			// toPos.
			while(true)
			{
				if(colliders[index]==toCollider)
				{
					path.Add(toPos);
					return path;
				}
				path.Add(colliders[index].transform.position);
				index --;
				if(index<0)
				{
					index =count-1;
				}
			}
		}
	}

	private float GetRightPath(Vector3 fromPos,Vector3 toPos,BoxCollider  fromCollider,BoxCollider toCollider)
	{
		int index =colliders.IndexOf(fromCollider);
		float length =0f;
		while(true)
		{
			if(colliders[index]==toCollider)
			{
				length+=Vector3.Distance(fromPos,toPos);
				return length;
			}
			index =index+1;
			if(index==count)
			{
				index =0;
			}
			length +=Vector3.Distance(fromPos,colliders[index].transform.position);
			fromPos = colliders[index].transform.position;
			if(fromPos.x>=100||fromPos.x<=-100|| fromPos.y<=-100 ||fromPos.y>=100)
			{
				return -1f;
			}
		}
	}
	
	
	private float GetLeftPath(Vector3 fromPos,Vector3 toPos,BoxCollider  fromCollider,BoxCollider toCollider)
	{
		int index = colliders.IndexOf(fromCollider);
		float length =0f;
		while(true)
		{
			if(colliders[index]==toCollider)
			{
				length+=Vector3.Distance(fromPos,toPos);
				return length;
			}
			length +=Vector3.Distance( fromPos,colliders[index].transform.position);
			fromPos = colliders[index].transform.position;
			if(fromPos.x>=100||fromPos.x<=-100|| fromPos.y<=-100 ||fromPos.y>=100)
			{
				return -1f;
			}
			index = index-1;
			if(index<0)
			{
				index =count-1;
			}
		}
	}

}
