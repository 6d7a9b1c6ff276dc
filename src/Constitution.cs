/*
 * Tracks blocks placed on a width-by-height grid as a tree: each cell holds its block object,
 * type, parent cell index and child indices. Initialize must run first. A new block hangs from a
 * neighbouring Body cell: SetBlock joints it to that parent's Rigidbody and adds it to the
 * parent's child list. DeleteBlock removes a block with all its descendants, handing each type
 * back to GameController and fading the objects out; ResetBlock empties the whole grid.
 */
using System.Collections.Generic;
using UnityEngine;

public class Constitution : MonoBehaviour
{
    /// <summary>
    /// Only Body cells can be attached to; None marks an empty cell.
    /// </summary>
    public enum BlockType
    {
        Body,
        Jet,
        Float,
        None,
        TypeCnt = 3,
    };

    class Cell
    {
        public GameObject block;
        public BlockType type;
        /// <summary>
        /// Flat index of the cell this block hangs from, or -1 when no parent was found.
        /// </summary>
        public int parentID;
        public List<int> childList;

        public Cell()
        {
            this.type = BlockType.None;
            this.parentID = 0;
            this.childList = new List<int>();
        }
    }

    int width, height, length;
    Cell[] array2d;
    GameController gc;

    public void Initialize(int x,int y,GameController gc)
    {
        this.gc = gc;

        width = x;
        height = y;
        length = x * y;
        array2d = new Cell[x * y];

        for (int i = 0; i < x*y; i++)
        {
            array2d[i] = new Cell();
        }
    }

    int CalcIndex(int x,int y)
    {
        return y * width + x;
    }

    /// <summary>
    /// Returns the first Body neighbour, tried at x-1, x+1, y-1 and y+1, that does not itself hang
    /// from this cell, or -1 if there is none.
    /// </summary>
    int GetResetableParentIndex(int x, int y)
    {
        int index = CalcIndex(x, y);
        int parentID= -1;

        if (GetType(x - 1, y) == BlockType.Body && GetParentID(x - 1, y) != index)
        {
            return CalcIndex(x - 1, y);
        }
        if (GetType(x + 1, y) == BlockType.Body && GetParentID(x + 1, y) != index)
        {
            return CalcIndex(x + 1, y);
        }
        if (GetType(x, y - 1) == BlockType.Body && GetParentID(x, y - 1) != index)
        {
            return CalcIndex(x, y - 1);
        }
        if (GetType(x, y + 1) == BlockType.Body && GetParentID(x, y + 1) != index)
        {
            return CalcIndex(x, y + 1);
        }

        return parentID;
    }

    /// <summary>
    /// With an offset of (0,0), the cell must be empty and touch a Body in any of the four
    /// directions; otherwise it must be empty and the cell at the offset must be a Body. Cells
    /// outside the grid read as None.
    /// </summary>
    public bool CheckSettable(int x, int y, int targetX = 0, int targetY = 0)
    {
        if (OutOfRange(x, y))
        {
            return false;
        }
        if (targetX == 0 && targetY == 0)
        {
            if (GetType(x, y) != BlockType.None)
            {
                return false;
            }
            if (GetType(x - 1, y) == BlockType.Body)
            {
                return true;
            }
            if (GetType(x + 1, y) == BlockType.Body)
            {
                return true;
            }
            if (GetType(x, y - 1) == BlockType.Body)
            {
                return true;
            }
            if (GetType(x, y + 1) == BlockType.Body)
            {
                return true;
            }
        } else
        {
            if (GetType(x, y) != BlockType.None) { return false; }
            if (GetType(x + targetX, y + targetY) == BlockType.Body) { return true; }
        }
        return false;
    }

    /// <summary>
    /// Chooses the parent in the same order CheckSettable tests: in a width-4 grid, a block at
    /// (1,2) beside a Body at (0,2) gets 2*4+0 = 8. An offset is taken as given, with no type
    /// check.
    /// </summary>
    public int CheckParentID(int x, int y, int targetX = 0, int targetY = 0)
    {
        if (targetX == 0 && targetY == 0)
        {
            if (GetType(x - 1, y) == BlockType.Body)
            {
                return CalcIndex(x - 1, y);
            }
            if (GetType(x + 1, y) == BlockType.Body)
            {
                return CalcIndex(x + 1, y);
            }
            if (GetType(x, y - 1) == BlockType.Body)
            {
                return CalcIndex(x, y - 1);
            }
            if (GetType(x, y + 1) == BlockType.Body)
            {
                return CalcIndex(x, y + 1);
            }
        } else
        {
            return CalcIndex(x + targetX, y + targetY);
        }
        return -1;
    }

    public void SetBlock(int x,int y,GameObject block,BlockType type,int targetX=0,int targetY=0)
    {
        int index = y * width + x;
        Cell tempCell;
        // Nothing is stored before Initialize has built the grid.
        if (array2d==null) { return; }

        tempCell = array2d[index];
        tempCell.block = block;
        tempCell.type = type;

        var parid = CheckParentID(x, y, targetX, targetY);
        tempCell.parentID = parid;

        if (parid != -1)
        {
            // The block must carry a ConfigurableJoint; connecting it to the parent's Rigidbody
            // makes the block move with the structure.
            block.GetComponent<ConfigurableJoint>().connectedBody = GetParent(CheckParentID(x, y, targetX, targetY)).GetComponent<Rigidbody>();

            array2d[parid].childList.Add(index);
        }

    }

    public void DeleteBlock(int x,int y)
    {
        if (OutOfRange(x, y)) { return; }
        var index = CalcIndex(x, y);
        List<int> deleteList = new List<int>();

        if (array2d[index].type==BlockType.None) { return; }
        // Blocks recorded without a parent (-1) are left in place.
        if (array2d[index].parentID<0) { return; }
        // Descendants are gathered first, because GetChildren walks the child lists that are still
        // stored in the grid.
        deleteList = GetChildren(x, y);

        // Unlinks this cell so the parent's list no longer names an emptied cell.
        array2d[array2d[index].parentID].childList.Remove(index);

        gc.AddBlock(array2d[index].type);
        gc.GenDeleteEffect(array2d[index].block.transform.position);
        // Objects are faded out rather than destroyed here; removing the BoxCollider keeps them
        // out of further collisions in the meantime.
        array2d[index].block.SendMessage("StartObjFadeOut");
        Destroy(array2d[index].block.GetComponent<BoxCollider>());
        array2d[index] = new Cell();

        for (int i = 0; i < deleteList.Count; i++)
        {
            var tempID = deleteList[i];
            gc.AddBlock(array2d[tempID].type);
            gc.GenDeleteEffect(array2d[tempID].block.transform.position);
            array2d[tempID].block.SendMessage("StartObjFadeOut");
            Destroy(array2d[tempID].block.GetComponent<BoxCollider>());
            array2d[tempID] = new Cell();
        }
        Sound.PlaySe("delete");
    }

    public void ResetBlock()
    {
        for (int i = 0; i < length; i++)
        {
            if (array2d[i].type == BlockType.None) { continue; }

            gc.GenDeleteEffect(array2d[i].block.transform.position);
            array2d[i].block.SendMessage("StartObjFadeOut");
            Destroy(array2d[i].block.GetComponent<BoxCollider>());
        }

        Sound.PlaySe("delete");
        // Cells are emptied only after the first loop, which still reads each block.
        for (int i = 0; i < width * height; i++)
        {
            array2d[i] = new Cell();
        }
    }

    public bool OutOfRange(int x, int y)
    {
        if (x < 0 || width <= x || y < 0 || height <= y)
        {
            return true;
        }
        return false;
    }

    public bool OutOfRange(int index)
    {
        if (index < 0 || length - 1 < index)
        {
            return true;
        }
        return false;
    }

    BlockType GetType(int x, int y)
    {
        if(OutOfRange(x,y))
        {
            return BlockType.None;
        }
        return array2d[CalcIndex(x, y)].type;
    }

    int GetParentID(int x,int y)
    {
        if (OutOfRange(x, y))
        {
            return -1;
        }
        return array2d[CalcIndex(x, y)].parentID;
    }

    /// <summary>
    /// Collects descendants depth-first: direct children first, then each child's subtree. If cell
    /// 5 has children [6,9] and cell 6 has [7], the result is [6,9,7].
    /// </summary>
    List<int> GetChildren(int x,int y)
    {
        int index = CalcIndex(x, y);
        int tempX, tempY;
        List<int> childList=new List<int>();
        childList.AddRange(array2d[index].childList);

        for (int i = 0; i < array2d[index].childList.Count; i++)
        {
            var tempIndex = array2d[index].childList[i];

            // In a width-4 grid, index 9 is (1,2).
            tempX = tempIndex % width;
            tempY = tempIndex / width;
            childList.AddRange(GetChildren(tempX, tempY));

        }
        return childList;
    }

    GameObject GetParent(int parentID)
    {
        return array2d[parentID].block;
    }

    public void Dump()
    {
        string str=string.Empty;

        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                str += (int)GetType(j, i) + ",";
            }
            str += '\n';
        }
        Debug.Log(str);

        str = string.Empty;

        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                // Pads each ID to three digits, so -1 prints as -001.
                str += GetParentID(j, i).ToString("d3") + ",";
            }
            str += '\n';
        }
        Debug.Log(str);
    }
}
