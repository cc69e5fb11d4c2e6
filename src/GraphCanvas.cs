/*
 * Runs the graph-test screen. It shows elapsed seconds and a tested/total link counter, and its
 * button handlers start the run, save or load the scene's graph, and add or move a test bot. The
 * timer only counts while isRun is set. Refresh clears isRun when the tested count equals the
 * total. Save writes each point with its normal links to a binary file. Load rebuilds the points
 * through AutoGenerateGraph, then restores the links, then refreshes GraphManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine.UI;

public class GraphCanvas : MonoBehaviour {

    public Text textProgress;
    public Text textTime;

    /// <summary>
    /// Accumulated seconds of the run; this code never resets it.
    /// </summary>
    float time;
    public bool isRun;

    int countTestedPoints;
    int countAllPoints;

    void Start() {
        textTime.text = string.Empty;
    }

    void Update() {
        if(isRun) {
            time += Time.deltaTime;
            // The N2 format gives two decimals and group separators, so 1234.567 shows as
            // "1,234.57 s" under a culture using commas for groups.
            textTime.text = string.Format("{0:N2}", time) + " s";
        }
    }

    public void SetCountAllPoints(int value) {
        countAllPoints = value;
    }

    public void Refresh() {
        textProgress.text = string.Empty + countTestedPoints + " / " + countAllPoints;
        // The run stops only on exact equality between the two counts.
        if(countTestedPoints == countAllPoints) {
            isRun = false;
        }
    }

    public void SetCountTestedPoints(int value) {
        countTestedPoints = value;
        Refresh();
    }

    public void IncCountTestedPoints() {
        countTestedPoints++;
        Refresh();
    }

    public void ClickStart() {
        // Hides the sprite of each graph point that has one before the run begins.
        GraphPoint[] points = FindObjectsOfType<GraphPoint>();
        foreach(GraphPoint p in points) {
            SpriteRenderer s = p.GetComponent<SpriteRenderer>();
            if(s) {
                s.enabled = false;
            }
        }

        // Needs a MorePlayersGraph in the scene to start the players.
        MorePlayersGraph m = FindObjectOfType<MorePlayersGraph>();
        m.StartMove();
        isRun = true;
    }

    string GetSavedFilename() {
        // Example: the scene "Level1" gives persistentDataPath + "/Graph_Level1.gd", so each scene
        // has its own file.
        return Application.persistentDataPath + "/Graph_" + SceneManager.GetActiveScene().name + ".gd";
    }

    public void ClickSave() {
        GraphPoint[] points = FindObjectsOfType<GraphPoint>();

        List<GraphSaveData> list = new List<GraphSaveData>();
        foreach(GraphPoint p in points) {
            GraphSaveData pointData = new GraphSaveData();
            pointData.namePoint = p.name;
            pointData.x = p.transform.position.x;
            pointData.y = p.transform.position.y;

            List<GraphLinkSaveData> linksData = new List<GraphLinkSaveData>();
            foreach(LinkInfo l in p.linkPoints) {
                // Only links flagged isNormalLink are written, so every link saved this way loads
                // back with the flag true.
                if(l.isNormalLink) {
                    GraphLinkSaveData linkData = new GraphLinkSaveData();
                    // Links refer to their target by name, which load resolves through
                    // GetGraphPoint.
                    linkData.namePoint = l.linkPoint.name;
                    linkData.nameMoveType = l.nameMoveType;
                    linkData.timeMove = l.timeMove;
                    linkData.isCheck = l.isCheck;
                    linkData.isNormalLink = l.isNormalLink;
                    linksData.Add(linkData);
                }
            }
            pointData.linkPoints = linksData;
            list.Add(pointData);
        }

        BinaryFormatter bf = new BinaryFormatter();
        // File.Create replaces any earlier save at this path.
        FileStream file = File.Create(GetSavedFilename());
        bf.Serialize(file, list);
        file.Close();

        Debug.Log("SAVE = " + GetSavedFilename());
    }

    public void ClickLoad() {
        Debug.Log("LOAD = " + GetSavedFilename());
        // With no file, nothing is created, but RefreshPoints below still runs.
        if (File.Exists(GetSavedFilename())) {
            //Create new BinaryFormatter that only accepts graph data types
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new GraphSaveBinder();
            //Create an open the file
            using FileStream file = File.Open(GetSavedFilename(), FileMode.Open);
            //Deserialize the file to a SaveData object
            List<GraphSaveData> list = (List<GraphSaveData>)bf.Deserialize(file);
            //Close the file
            file.Close();

            Debug.Log("Graph points count = " + list.Count);

            AutoGenerateGraph autoGenerate = FindObjectOfType<AutoGenerateGraph>();
            // Two passes: every point is created before any link is made, so each link's target
            // name can be resolved.
            foreach (GraphSaveData d in list) {
                autoGenerate.CreateGraphPointWithName(d.namePoint, new Vector3(d.x, d.y, 0));
            }
            foreach (GraphSaveData d in list) {
                GraphPoint p1 = autoGenerate.GetGraphPoint(d.namePoint);
                foreach(GraphLinkSaveData link in d.linkPoints) {
                    GraphPoint p2 = autoGenerate.GetGraphPoint(link.namePoint);
                    // LinkPoint returns the LinkInfo, whose fields are then overwritten with the
                    // saved values.
                    LinkInfo l = p1.LinkPoint(p2);
                    l.isCheck = link.isCheck;
                    l.isNormalLink = link.isNormalLink;
                    l.nameMoveType = link.nameMoveType;
                    l.timeMove = link.timeMove;
                }
            }
        }

        GraphManager.instance.RefreshPoints();
    }

    public void ClickAddBot() {
        // Destroys one bot found in the scene before asking the manager to add a test bot.
        BotGraphMoveController bot = FindObjectOfType<BotGraphMoveController>();
        if(bot) {
            Destroy(bot.gameObject);
        }

        MultiplayerGameManager.instance.AddedTestBot();
    }

    public void ClickMoveBot() {
        BotGraphMoveController bot = FindObjectOfType<BotGraphMoveController>();
        if(bot) {
            bot.StartMove();
        }
    }

    /// <summary>
    /// Restricts deserialization to the six graph save types. BindToType resolves the type name
    /// plus assembly name and returns it only if it matches an allowed entry. Anything else,
    /// including a name that resolves to null, throws, which aborts Deserialize.
    /// </summary>
    class GraphSaveBinder : SerializationBinder {
        static readonly System.Type[] allowedTypes = {
            typeof(List<GraphSaveData>), typeof(GraphSaveData), typeof(GraphSaveData[]),
            typeof(List<GraphLinkSaveData>), typeof(GraphLinkSaveData), typeof(GraphLinkSaveData[])
        };

        public override System.Type BindToType(string assemblyName, string typeName) {
            System.Type t = System.Type.GetType(typeName + ", " + assemblyName);
            foreach(System.Type allowed in allowedTypes) {
                if(t == allowed) {
                    return t;
                }
            }
            throw new SerializationException("Unexpected type in graph file: " + typeName);
        }
    }
}
