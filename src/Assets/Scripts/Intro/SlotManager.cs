/*
 * Owns every slot and the generator slot from which unlocking starts. SetGenerator and UpdateSlots
 * lock all other slots and then activate the generator, so the activation cascade in Slot rebuilds
 * the unlocked area from scratch. InitGridParabols draws particle arcs between adjacent slots.
 */
using UnityEngine;
using System.Collections;

public class SlotManager : MonoBehaviour
{
    public Transform gridGroup;
    public GameObject parabolPref;

    public Slot[] slots;
    public Slot generator;
	void Start ()
    {
	}
    

    public void InitGridParabols()
    {
        ArrayList arr = new ArrayList();

        for (int i = 0; i < slots.Length; ++i)
        {
            Slot slot = slots[i];

            arr.Add(slot);
            foreach (Slot gridSlot in slot.grid)
            {
                // arr holds the slots already visited, so a link between two slots that list each
                // other is drawn once, from whichever slot comes first in slots.
                if (!arr.Contains(gridSlot))
                {
                    CreateParabol(slot.transform.position, gridSlot.transform.position);
                }
            }           
        }

        arr.Clear();
    }

    private void CreateParabol(Vector3 point1, Vector3 point2)
    {
        GameObject obj = Instantiate(parabolPref) as GameObject;
        obj.transform.parent = gridGroup;

        obj.transform.position = point1;
        ParticleSystem ps = obj.transform.FindChild("bay").GetComponent<ParticleSystem>();

        Vector3 d = point2 - point1;
        Vector3 rotation = Quaternion.LookRotation(d).eulerAngles;

        obj.transform.Rotate(rotation);

        float dis = Vector3.Distance(point1, point2);
        // A distance of 10 gives speed 10 and lifetime 2; a distance of 40 gives speed 20 and
        // lifetime 4.
        float speed = Mathf.Sqrt(dis * 10);

        ps.startSpeed = speed;
        ps.startLifetime = speed / 10 * 2;
    }

    public void SetGenerator(Slot generator)
    {
        this.generator = generator;
        // Marking the generator as root keeps LockAll and other LOCK requests from locking it.
        this.generator.SetRoot(true);
        //全部以slot的方式存储
        foreach(Slot curSlot in slots)
        {
            if (curSlot != generator)
            {
                curSlot.SetStatus(Slot.LOCK);
            }
        }
        //设置当前的初始波出现的地方为激活状态
        generator.SetStatus(Slot.ACTIVED);
    }

    public void UpdateSlots()
    {
        foreach (Slot curSlot in slots)
        {
            if (curSlot != generator)
            {
                curSlot.SetStatus(Slot.LOCK);
            }
        }
        // Writing status directly bypasses SetStatus, where a root slot rejects NORMAL and a
        // repeated ACTIVED would do nothing. The SetStatus call that follows then runs activation
        // again.
        generator.status = Slot.NORMAL;
        generator.SetStatus(Slot.ACTIVED);
        
    }

    public void UpdateGerenator()
    {
        generator.emptySlot.SetEnable(true);
    }

    public void LockAll()
    {
        foreach (Slot curSlot in slots)
        {
            curSlot.SetStatus(Slot.LOCK);
        }
    }

	void Update ()
    {
	
	}
}
