/*
 * Builds a 20-by-20 textured quad on a new "Stage" object, then loads a comma-separated stage text
 * resource and splits it into three sections: a size header, a grid of map rows and trailing
 * stream rows. Stream rows become direction and speed records. Integer grid cells are stored into
 * an Array2D sized from the header, and then Dump is called on it. GetObj and GetDir are lookup
 * helpers that map letters and keypad-style direction codes to values.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapReader : MonoBehaviour
{
    /// <summary>
    /// Each call creates a new "Stage" object, so calling it twice leaves two in the scene.
    /// </summary>
    static public void ReadMap(int stageNum)
    {
        GameObject obj = new GameObject("Stage");

        Vector3[] vertex = new Vector3[4];
        Vector2[] uv = new Vector2[4];
        int[] index = new int[6];

        MeshFilter filter = obj.AddComponent<MeshFilter>();
        MeshRenderer renderer = obj.AddComponent<MeshRenderer>();

        Mesh mesh = new Mesh();
        mesh.name = "StageMesh";

        // The corners run top-left, top-right, bottom-right, bottom-left, so the quad spans -10 to
        // 10 on X and Y at z = 0.
        vertex[0] = new Vector3(-10, 10, 0);
        vertex[1] = new Vector3(10, 10, 0);
        vertex[2] = new Vector3(10, -10, 0);
        vertex[3] = new Vector3(-10, -10, 0);

        // The two triangles (0,1,3) and (1,2,3) share the 1–3 diagonal. Both wind clockwise as
        // seen from negative Z, which is the side Unity renders as the front.
        index[0] = 0;
        index[1] = 1;
        index[2] = 3;
        index[3] = 1;
        index[4] = 2;
        index[5] = 3;

        // Each UV matches its corner, so the whole texture maps once across the quad with v = 1
        // along the top edge.
        uv[0] = new Vector2(0, 1);
        uv[1] = new Vector2(1, 1);
        uv[2] = new Vector2(1, 0);
        uv[3] = new Vector2(0, 0);

        // Vertices are assigned before triangles because Unity checks triangle indices against the
        // current vertex count.
        mesh.vertices = vertex;
        mesh.triangles = index;
        mesh.uv = uv;

        filter.mesh = mesh;

        // "d2" pads to two digits, so stage 3 loads "text/stage_03" from a Resources folder. If no
        // such TextAsset exists, the cast gives null and the next line throws.
        string fileName = "text/stage_" + stageNum.ToString("d2");
        TextAsset textAsset = Resources.Load(fileName) as TextAsset;
        // Lines split only on CRLF, so a file saved with bare LF endings comes back as one line.
        // Blank lines are dropped, so they count toward neither section.
        string[] allLine = textAsset.text.Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        string[] dimension = allLine[0].Split(',');
        int width = int.Parse(dimension[0]);
        int height = int.Parse(dimension[1]);
        int streamCount = allLine.Length - 1 - height;
        string[] mapLines = new string[height];
        System.Array.Copy(allLine, 1, mapLines, 0, height);
        string[] streamLines = new string[streamCount];
        System.Array.Copy(allLine, 1 + height, streamLines, 0, streamCount);

        List<StreamData> streamDatas = new List<StreamData>();
        for (int i = 0; i < streamLines.Length; i++) 
        {
            // Field 0 is not read. Field 1 is the direction code and field 2 the speed, parsed
            // with a dot decimal whatever the device's culture.
            string[] line = streamLines[i].Split(',');
            StreamData data = new StreamData();
            data.dir = int.Parse(line[1]);
            data.speed = float.Parse(line[2], System.Globalization.CultureInfo.InvariantCulture);
            streamDatas.Add(data);
        }

        Array2D array = new Array2D(width, height);

        // y is the row index among the map lines and x the column index within that row's
        // comma-separated cells.
        for (int y = 0; y < mapLines.Length; y++) 
        {
            string[] line = mapLines[y].Split(',');
            for (int x = 0; x < line.Length; x++) 
            {
                int objNum;
                // Cells that do not parse as integers, including empty ones, fall into the switch
                // below, whose cases store nothing.
                if (int.TryParse(line[x], out objNum)) 
                {
                    array.SetValue(x, y, objNum);
                }
                else 
                {
                    switch (line[x]) 
                    {
                        case "@":

                            break;
                        case "?":

                            break;
                        case "#":

                            break;
                    }
                }
            }
        }

        array.Dump();
    }

    /// <summary>
    /// Maps "A" to "Z" onto 0 to 25. Anything else, including lowercase letters, returns 0, the
    /// same as "A".
    /// </summary>
    private static int GetObj(string objStr)
    {
        int obj = 0;
        switch (objStr)
        {
            case "A": 
                obj = 0; 
                break;
            case "B": 
                obj = 1; 
                break;
            case "C": 
                obj = 2; 
                break;
            case "D": 
                obj = 3; 
                break;
            case "E": 
                obj = 4; 
                break;
            case "F": 
                obj = 5; 
                break;
            case "G": 
                obj = 6; 
                break;
            case "H": 
                obj = 7; 
                break;
            case "I": 
                obj = 8; 
                break;
            case "J": 
                obj = 9; 
                break;
            case "K": 
                obj = 10; 
                break;
            case "L": 
                obj = 11; 
                break;
            case "M": 
                obj = 12; 
                break;
            case "N": 
                obj = 13; 
                break;
            case "O": 
                obj = 14; 
                break;
            case "P": 
                obj = 15; 
                break;
            case "Q": 
                obj = 16; 
                break;
            case "R": 
                obj = 17; 
                break;
            case "S": 
                obj = 18; 
                break;
            case "T": 
                obj = 19; 
                break;
            case "U": 
                obj = 20; 
                break;
            case "V": 
                obj = 21; 
                break;
            case "W": 
                obj = 22; 
                break;
            case "X": 
                 obj = 23; 
                 break;
            case "Y": 
                 obj = 24; 
                 break;
            case "Z": 
                 obj = 25; 
                 break;                           
            default: 
                obj = 0; 
                break;
        }
        return obj;
    }

    /// <summary>
    /// Codes follow a numeric keypad: 8 is forward, 2 back, 4 left and 6 right, and the corner keys
    /// give diagonals in the XZ plane. Diagonals are not normalized, so their length is about 1.41.
    /// The code 5 and any other value give zero.
    /// </summary>
    private static Vector3 GetDir(int dirInt)
    {
        Vector3 vec;
        switch (dirInt)
        {
            case 8:
                vec = Vector3.forward;
                break;
            case 2:
                vec = Vector3.back;
                break;
            case 4:
                vec = Vector3.left;
                break;
            case 6:
                vec = Vector3.right;
                break;
            case 7:
                vec = new Vector3(-1, 0, 1);
                break;
            case 9:
                vec = new Vector3(1, 0, 1);
                break;
            case 1:
                vec = new Vector3(-1, 0, -1);
                break;
            case 3:
                vec = new Vector3(1, 0, -1);
                break;
            default:
                vec = Vector3.zero;
                break;
        }
        return vec;
    }

    /// <summary>
    /// Holds one parsed stream line. dir keeps the raw numeric code rather than a vector.
    /// </summary>
    struct StreamData
    {
        public int dir;
        public float speed;
    }
}
