/*
 * Controls one build slot's lock state and spreads unlocking to its neighbours in grid. Activating
 * a slot enables any finished building under emptySlot, hides the green pillar and unlocks each
 * locked neighbour. Built neighbours are activated in turn, so activation cascades through
 * connected built slots, while unbuilt neighbours become NORMAL and show their pillar. Locking
 * disables the building, its collider and its fog revealer, or else hides the pillar. A root slot
 * accepts only activation.
 */
using UnityEngine;

public class Slot : MonoBehaviour
{
    //状态
    public const int LOCK = -1;
    public const int NORMAL = 0;
    public const int ACTIVED = 1;

    //下面的值用于记录最大的兵营等级
    public int citadel;
    public int barrack;
    public int ranged;
    public int energy;
    public int artillery;

    private bool root;
    //绿色光柱
    public EmptySlot emptySlot;

    //相邻的slot
    public Slot[] grid;

    /// <summary>
    /// Holds LOCK, NORMAL or ACTIVED; it starts at 0, which is NORMAL.
    /// </summary>
    public int status;

    //建筑列表
    public bool builded;

	void Start ()
    {
        
	}
	
    public void SetStatus(int status)
    {
        //如果是root slot，则只处理激活
        if (root && status != ACTIVED)
        {
            return;
        }

        // Setting the current status again does nothing. For this reason SlotManager.UpdateSlots
        // writes status directly before reactivating the generator, which forces the activation
        // steps to run again.
        if (this.status == status)
        {
            return;
        }

        // Status is stored before the side effects run. When a neighbour's cascade looks back at
        // this slot, it therefore sees ACTIVED rather than LOCK and does not enter it again.
        this.status = status;
        if(status == ACTIVED) //激活slot
        {
            Building[] bus = emptySlot.GetComponentsInChildren<Building>();
            Building b = null;
            foreach(Building cur in bus) //获取原来就有的建筑
            {
                // The EmptySlot is itself a Building returned by GetComponentsInChildren, so it is
                // skipped; if several other buildings remain, the last one is used.
                if (cur is EmptySlot)
                {
                    continue;
                }
                b = cur;
            }
            if (b != null) //如果原来有建筑，则启用建筑
            {
                b.enabled = true;
                b.GetComponent<BoxCollider>().enabled = true;

                //同时启动视野揭露
                FogOfWarRevealer fwr = b.GetComponent<FogOfWarRevealer>();
                if (fwr != null)
                {
                    fwr.enabled = true;
                }
            }
            //隐藏光柱
            emptySlot.SetEnable(false);
            
            //激活附近的slot
            ActiveNearSlots();
        }
        else if (status == NORMAL) //正常slot
        {
            //修改empty的状态为
            emptySlot.SetEnable(true);
        }
        else if (status == LOCK) //锁住状态
        {
            SetLock();
        }
    }

    private void SetLock()
    {
        if (IsBuilded())
        {
            Building[] bus = emptySlot.GetComponentsInChildren<Building>();
            Building b = null;
            foreach (Building cur in bus) //获取原来就有的建筑
            {
                if (cur is EmptySlot)
                {
                    continue;
                }
                b = cur;
            }

            // A slot that is builded but has no building yet is treated as under construction, and
            // only its pillar is hidden.
            if (b == null) //建造中
            {
                emptySlot.SetEnable(false);
                return;
            }
            //禁用建筑和fow
            b.enabled = false;
            b.transform.GetComponent<BoxCollider>().enabled = false;
            FogOfWarRevealer fwr = b.transform.GetComponent<FogOfWarRevealer>();
            if (fwr != null)
            {
                fwr.enabled = false;
            }
        }
        else
        {
            emptySlot.SetEnable(false);
        }
    }

    private void LockNearSlots()
    {
        
        foreach (Slot curSlot in grid)
        {
            if (curSlot.status != LOCK)
            {
                bool exist = false;
                foreach (Slot s in curSlot.grid) //检查curslot周围还有没有激活的slot
                {
                    exist = exist || (s.status == ACTIVED);
                }
                // A neighbour is locked only when none of its own neighbours is still ACTIVED.
                if (!exist) //curslot周围没有激活的slot
                {
                    curSlot.SetStatus(LOCK);
                }
            }
        }
    }

    private void ActiveNearSlots()
    {
        foreach (Slot curSlot in grid)
        {
            // Only locked neighbours change; NORMAL and ACTIVED neighbours are left as they are.
            if (curSlot.status == LOCK)
            {
                if (curSlot.IsBuilded())
                {
                    curSlot.SetStatus(ACTIVED);
                }
                else
                {
                    curSlot.SetStatus(NORMAL);
                }
            }
        }
    }

    public void SetRoot(bool root)
    {
        this.root = root;
    }

    public bool IsRoot()
    {
        return root;
    }

    public bool IsBuilded()
    {
        return builded;
    }


	void Update ()
    {
	
	}
}
