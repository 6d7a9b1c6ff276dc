/*
 * Stores a width-by-height grid of ints in one flat array, row by row. Out-of-range reads return
 * -1 and out-of-range writes are ignored; Dump logs the grid.
 */
using UnityEngine;

public class Array2D
{
    int width, height;
    int[] array2d;

    public Array2D(int width,int height,int defaultValue=0)
    {
        this.width = width;
        this.height = height;

        array2d = new int[width * height];
        for (int i = 0; i < width*height; i++)
        {
            array2d[i] = defaultValue;
        }
        Debug.Log("len:" + array2d.Length);
    }

    int GetIndex(int x,int y)
    {
        // Row-major layout: in a width-5 grid, (2,1) maps to 1*5+2 = 7.
        return y * width + x;
    }

    bool OutOfRange(int index)
    {
        if (index<0) { return true; }
        if (index>=width*height) { return true; }
        // This check also guards against a backing array that Resize has shortened.
        if (index>=array2d.Length) { return true; }
        return false;
    }

    public int GetValue(int x,int y)
    {
        int index = GetIndex(x, y);
        if(OutOfRange(index))
        {
            return -1;
        }
        return array2d[index];
    }

    public void SetValue(int x,int y,int value)
    {
        int index = GetIndex(x, y);
        if (OutOfRange(index))
        {
            return;
        }
        array2d[index] = value;
    }

    public void Dump()
    {
        string str=string.Empty;
        str += "width  : " + width+'\n';
        str += "height : " + height+'\n';

        for (int i = 0; i < height; i++)
        {
            str += '\n';
            for (int j = 0; j < width; j++)
            {
                str += GetValue(j, i)+",";
            }
        }
        Debug.Log(str);
    }

    public void Resize(int length)
    {
        // Keeps existing values up to the new length; width and height stay unchanged.
        System.Array.Resize(ref array2d, length);
    }
}
