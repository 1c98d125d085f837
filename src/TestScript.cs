/*
 * Runs a startup check that parses each Dialogue XML file once per listed language, setting the
 * stored language preference before each parse. A second routine, which Start does not call,
 * parses Dialogue files in the parent XML folder. It gathers the unique talking and choice texts
 * into a set. It then writes them to a text file under Saves and logs both counts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;


public class TestScript : MonoBehaviour
{
    /// <summary>
    /// Each code is saved as the language preference before a parse, so the last entry is the one
    /// left stored afterward.
    /// </summary>
    string[] langList = { "kor", "eng"};


    public TestScript()
    {
      
    }

    void Start()
    {
        testDialogue();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void testDialogue()
    {
        // Lists only the top level of this folder on disk, so subfolders are not searched.
        string[] files = Directory.GetFiles(Application.dataPath + "/Resources/XMLs/Dialogue");

        foreach(string filePath in files)
        {
            string fileName = Path.GetFileName(filePath);
            string ext = Path.GetExtension(filePath);

            // The extension comparison is case-sensitive, so a file ending in .XML is skipped.
            if(ext != ".xml")
            {
                continue;
            }

            if (fileName.StartsWith("Dialogue"))
            {
                print(fileName);

                foreach (String lang in langList)
                {
                    PlayerPrefs.SetString("language", lang);
                    // Replace strips every ".xml" occurrence in the name, not only the trailing
                    // one.
                    Dialogue.ParseDialogue(fileName.Replace(".xml", string.Empty));
                }
            }
        }
    }

    void printDialogueLists()
    {
        int totalNodeCount = 0;

        // Because this is a set, identical texts are written once, while totalNodeCount still
        // counts every occurrence.
        HashSet<string> dialogues = new HashSet<string>();
        string[] files = Directory.GetFiles(Application.dataPath + "/Resources/XMLs");

        foreach (string filePath in files)
        {
            string fileName = Path.GetFileName(filePath);
            string ext = Path.GetExtension(filePath);

            if (ext != ".xml")
            {
                continue;

            }

            if (fileName.StartsWith("Dialogue"))
            {
                print(fileName);

                Dialogue dialogue = Dialogue.ParseDialogue(fileName.Replace(".xml", string.Empty));

                foreach (DialogueNode node in dialogue.nodeDic.Values)
                {
                    if (node is TalkingNode)
                    {
                        foreach (string text in (node as TalkingNode).texts)
                        {
                            dialogues.Add(text);
                            totalNodeCount++;

                        }
                    }
                    else if (node is SelectionNode)
                    {
                        foreach (Choice ch in (node as SelectionNode).choiceList)
                        {
                            dialogues.Add(ch.text);
                            totalNodeCount++;

                        }
                    }
                }
            }

        }

        // The Saves folder must already exist, or this delete throws before anything is written.
        File.Delete(Application.dataPath + "/Saves/" + "scripts.txt");
        StreamWriter sw = File.CreateText(Application.dataPath + "/Saves/" + "scripts.txt");

        foreach(string dialogue in dialogues)
        {
            sw.WriteLine(dialogue);
            // A blank line follows every text in the output file.
            sw.WriteLine(string.Empty);

            print(dialogue);
        }

        sw.Flush();
        sw.Close();

        print("Dialogue Text Count : " + dialogues.Count);
        print("Dialogue Node Count : " + totalNodeCount);


    }

}
