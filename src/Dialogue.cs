/*
 * Loads branching dialogue scripts from XML resources into a graph of nodes keyed by id, and
 * evaluates the small condition and effect expressions those scripts contain. ParseDialogue reads
 * the structure file and passes each child element to the matching node type's ParseXml;
 * loadLanguage then fills id2Text from a per-language file with the same name. Nodes point to one
 * another by id strings, and a chain is followed with id2Node and GetNextId. Condition nodes
 * choose a branch by evaluating Expression trees against StatusManager statuses. Expression is a
 * recursive-descent parser whose static match field is the shared token cursor, so one parse must
 * finish before another starts.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class Dialogue
{
    /// <summary>
    /// Id of the first node, read from the root element's start attribute; it stays null when the
    /// structure resource is missing.
    /// </summary>
    public string startId;
    public string fileName;
    /// <summary>
    /// Every parsed node keyed by its id attribute. Ids must be unique within one file, because Add
    /// throws on a duplicate.
    /// </summary>
    public Dictionary<string, DialogueNode> nodeDic = new Dictionary<string, DialogueNode>();
    /// <summary>
    /// Translated strings keyed by the id attribute of each element in the language file.
    /// </summary>
    public Dictionary<string, string> id2Text = new Dictionary<string, string>();

    /// <summary>
    /// Reads XMLs/Dialogue/&lt;language&gt;/&lt;fileName&gt; for the language stored in PlayerPrefs
    /// and rebuilds id2Text from the children of Translation. Clearing first lets this run again
    /// after a language change without duplicate-key errors. Non-element children such as comments
    /// are skipped, but two elements with the same id throw.
    /// </summary>
    public void loadLanguage()
    {
        string lang = PlayerPrefs.GetString("language");
        id2Text.Clear();
        // If the translation resource is absent, the as cast yields null and reading its text
        // throws, so each dialogue file needs a translation for the selected language.
        TextAsset textAsset = Resources.Load("XMLs/Dialogue/" + lang + "/" + fileName) as TextAsset;
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.LoadXml(textAsset.text);
        XmlNodeList dialogueNodeList = xmldoc.SelectSingleNode("Translation").ChildNodes;
        foreach (XmlNode node in dialogueNodeList)
        {
            if (node.NodeType != XmlNodeType.Element) continue;
            id2Text.Add(node.Attributes["id"].Value, node.InnerText);
        }
    }
    /// <summary>
    /// Builds a Dialogue from XMLs/Dialogue/&lt;fileName&gt;. If that resource is absent, the
    /// result has no nodes and a null startId, but the translation file is still loaded.
    /// </summary>
    public static Dialogue ParseDialogue(string fileName)
    {
        
        TextAsset textAsset = Resources.Load("XMLs/Dialogue/" + fileName) as TextAsset;

        Dialogue dialogue = new Dialogue();
        dialogue.fileName = fileName;
        if (textAsset != null)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(textAsset.text);
            // The root element must be Dialogue and must carry a start attribute; otherwise this
            // line throws.
            dialogue.startId = xmldoc.SelectSingleNode("Dialogue").Attributes["start"].Value;
            XmlNodeList dialogueNodeList = xmldoc.SelectSingleNode("Dialogue").ChildNodes;
            foreach (XmlNode node in dialogueNodeList)
            {
                DialogueNode dialogueNode = null;
                // The element name picks the node type. Comments and unrecognized elements produce
                // null and are dropped, so a misspelled tag silently removes that node from the
                // graph.
                switch (node.Name)
                {
                    case "Talking":
                        dialogueNode = TalkingNode.ParseXml(node);
                        break;
                    case "Selection":
                        dialogueNode = SelectionNode.ParseXml(node);
                        break;
                    case "WorkingEvent":
                        dialogueNode = WorkingNode.ParseXml(node);
                        break;
                    case "EventResult":
                        dialogueNode = ResultNode.ParseXml(node);
                        break;
                    case "Condition":
                        dialogueNode = ConditionNode.ParseXml(node);
                        break;
                    case "SceneEvent":
                        dialogueNode = SceneEvent.ParseXml(node);
                        break;
                    case "HideObject":
                        dialogueNode = HideNode.ParseXml(node);
                        break;
                    case "ShowPicture":
                        dialogueNode = ShowPictureNode.ParseXml(node);
                        break;
                    case "HidePicture":
                        dialogueNode = HidePictureNode.ParseXml(node);
                        break;
                    case "DirNPC":
                        dialogueNode = DirNpcNode.ParseXml(node);
                        break;
                    case "ShowMail":
                        dialogueNode = ShowMailNode.ParseXml(node);
                        break;
                    case "#comment":
                        dialogueNode = null;
                        break;
                    default:
                        dialogueNode = null;
                        break;
                }
                if (dialogueNode != null)
                {
                    dialogue.nodeDic.Add(dialogueNode.id, dialogueNode);
                }
            }
        }
        dialogue.loadLanguage();
        return dialogue;
    }

    /// <summary>
    /// Resolves an id to its node. A null id and an id not found in nodeDic both return null, so a
    /// null result means either the chain has ended or a link is broken.
    /// </summary>
    public DialogueNode id2Node(string id)
    {
        if (id == null)
        {
            return null;
        }
        else if(nodeDic.ContainsKey(id))
        {
            return nodeDic[id];
        }
        return null;
    }
}

/// <summary>
/// Common base for every dialogue node. important is 0 when the XML omits the attribute, and
/// int.Parse throws when the attribute is not an integer. The base GetNextId returns null;
/// SelectionNode and SceneEvent keep that behavior.
/// </summary>
public abstract class DialogueNode
{
    public string id;
    public int important;

    public virtual string GetNextId()
    {
        return null;
    }
}

public class TalkingNode : DialogueNode
{
    public string[] texts = new string[3];
    public string npc;
    public string nextId;


    public override string GetNextId()
    {
        return nextId;
    }

    /// <summary>
    /// Up to three lines of text come from Text0, Text1 and Text2. Any that are absent stay null in
    /// the fixed three-slot array, and other child names are ignored.
    /// </summary>
    public static TalkingNode ParseXml(XmlNode xml)
    {
        TalkingNode talkingNode = new TalkingNode();
        talkingNode.id = xml.Attributes["id"].Value;
        talkingNode.important = xml.Attributes["important"] == null ? 0 : int.Parse(xml.Attributes["important"].Value);
        XmlNodeList dialogueNodeList = xml.ChildNodes;
        foreach (XmlNode node in dialogueNodeList)
        {
            switch (node.Name)
            {
                case "Text0":
                    talkingNode.texts[0] = node.InnerText;
                    break;
                case "Text1":
                    talkingNode.texts[1] = node.InnerText;
                    break;
                case "Text2":
                    talkingNode.texts[2] = node.InnerText;
                    break;
                case "Next":
                    talkingNode.nextId = node.InnerText;
                    break;
                case "Npc":
                    talkingNode.npc = node.InnerText;
                    break;
            }
        }
        return talkingNode;
    }
}

public class Choice
{
    public string text;
    public string nextId;

}

/// <summary>
/// One guarded branch of a ConditionNode: an If expression plus the id to jump to when it holds. If
/// several If or Next children appear, the last one wins; with no If child, ifNode stays null.
/// </summary>
public class Cond
{
    public IfNode ifNode;
    public string nextId;

    public static Cond ParseXml(XmlNode xml)
    {
        
        Cond cond = new Cond();
        
        foreach (XmlNode node in xml.ChildNodes)
        {
            switch (node.Name)
            {
                case "Next":
                    cond.nextId = node.InnerText;
                    break;
                case "If":
                    cond.ifNode = IfNode.ParseXml(node);
                    break;
            }
        }
        return cond;
    }
}

public class ConditionNode : DialogueNode
{
    public string nextId;
    public List<Cond> condList = new List<Cond>();
    
    /// <summary>
    /// Cond children are kept in document order, which GetNextId relies on. The optional Next child
    /// is the fallback target.
    /// </summary>
    public static ConditionNode ParseXml(XmlNode xml)
    {
        ConditionNode condNode = new ConditionNode();
        condNode.id = xml.Attributes["id"].Value;
        condNode.important = xml.Attributes["important"] == null ? 0 : int.Parse(xml.Attributes["important"].Value);
        XmlNodeList condNodeList = xml.SelectNodes("Cond");
        foreach(XmlNode child in condNodeList)
        {
            condNode.condList.Add(Cond.ParseXml(child));
        }
        if(xml.SelectSingleNode("Next") != null)
            condNode.nextId = xml.SelectSingleNode("Next").InnerText;
        return condNode;
    }

    /// <summary>
    /// Returns the target of the first Cond whose If is true, checked in list order; later
    /// conditions are not evaluated. If none holds, it returns the fallback nextId, which is null
    /// when the XML had no Next. For example, conds [Money &gt;= 100 -&gt; a, Hunger &lt; 20 -&gt;
    /// b] with Money 50 and Hunger 10 return b.
    /// </summary>
    public override string GetNextId()
    {
        string ret = null;
        bool flag = false;
        
        foreach(Cond condIf in this.condList)
        {
            if(condIf.ifNode.GetBool())
            {
                flag = true;
                ret = condIf.nextId;
                break;
            }
        }
        if(!flag)
        {
            ret = nextId;
        }
        return ret;
    }
}

/// <summary>
/// Choices are stored in document order, and a Choice with no Text or Next leaves that field null.
/// GetNextId is not overridden, so it returns null; the next node comes from the chosen Choice's
/// nextId.
/// </summary>
public class SelectionNode : DialogueNode
{
    public List<Choice> choiceList = new List<Choice>();
    
    public static SelectionNode ParseXml(XmlNode xml)
    {
        SelectionNode selNode = new SelectionNode();
        selNode.id = xml.Attributes["id"].Value;
        selNode.important = xml.Attributes["important"] == null ? 0 : int.Parse(xml.Attributes["important"].Value);
        XmlNodeList choiceList = xml.SelectNodes("Choice");
        foreach (XmlNode node in choiceList)
        {
            Choice choice = new Choice();
            XmlNodeList choiceDetailList = node.ChildNodes;
            foreach (XmlNode child in choiceDetailList)
            {
                switch(child.Name)
                {
                    case "Text":
                        choice.text = child.InnerText;
                        break;
                    case "Next":
                        choice.nextId = child.InnerText;
                        break;
                }
            }
            selNode.choiceList.Add(choice);
        }
        return selNode;
    }
}

public class WorkingNode : DialogueNode
{
    public string type;
    public string npc;
    public int dir;
    public string nextId;

    public override string GetNextId()
    {
        return nextId;
    }
    public static WorkingNode ParseXml(XmlNode xml)
    {
        WorkingNode workNode = new WorkingNode();
        workNode.id = xml.Attributes["id"].Value;
        workNode.important = xml.Attributes["important"] == null ? 0 : int.Parse(xml.Attributes["important"].Value);
        XmlNodeList dialogueNodeList = xml.ChildNodes;
        foreach (XmlNode node in dialogueNodeList)
        {
            switch (node.Name)
            {
                case "Type":
                    workNode.type = node.InnerText;
                    break;
                case "Npc":
                    workNode.npc = node.InnerText;
                    break;
                case "Dir":
                    // Dir is read with int.Parse, so a Dir that is not an integer throws while the
                    // file loads.
                    workNode.dir = int.Parse(node.InnerText);
                    break;
                case "Next":
                    workNode.nextId = node.InnerText;
                    break;
            }
        }
        return workNode;
    }
}

public class ResultNode : DialogueNode
{
    public string nextId;
    public string receipt;
    public string receiptType;
    public Dictionary<string, Expression> resultDic = new Dictionary<string, Expression>();

    public override string GetNextId()
    {
        return nextId;
    }

    /// <summary>
    /// Next, Receipt and ReceiptType are read as plain fields. Every other element is treated as a
    /// status name whose text is an expression; for example, &lt;Money&gt;-30&lt;/Money&gt; stores
    /// Money mapped to a negation of 30. Repeating a status element throws on Add.
    /// </summary>
    public static ResultNode ParseXml(XmlNode xml)
    {
        ResultNode resultNode = new ResultNode();
        resultNode.id = xml.Attributes["id"].Value;
        resultNode.important = xml.Attributes["important"] == null ? 0 : int.Parse(xml.Attributes["important"].Value);
        XmlNodeList dialogueNodeList = xml.ChildNodes;
        foreach(XmlNode node in dialogueNodeList)
        {
            if(node.NodeType != XmlNodeType.Element) continue;
            if(node.Name == "Next")
            {
                resultNode.nextId = node.InnerText;
            }
            else if(node.Name == "Receipt")
            {
                resultNode.receipt = node.InnerText;
            }
            else if (node.Name == "ReceiptType")
            {
                resultNode.receiptType = node.InnerText;
            }
            else
            {
                resultNode.resultDic.Add(node.Name, Expression.ParseString(node.InnerText));
            }
        }
        return resultNode;
    }

    /// <summary>
    /// Applies each effect to the live StatusManager status with the same name; a key with no
    /// matching status throws. Numeric statuses have the expression value added after truncation
    /// toward zero, so 2.7 adds 2 and -2.7 adds -2. Boolean statuses are overwritten with the
    /// expression's result.
    /// </summary>
    public void Execute()
    {
        foreach(KeyValuePair<string, Expression> kv in resultDic)
        {
            Status status = StatusManager.instance.statusDic[kv.Key];
            if (status is NumberStatus)
            {
                status.intValue += (int)(kv.Value.GetValue());
                // Only Hunger and Mental are clamped to 0..100; for example, Hunger 95 plus 10
                // becomes 100. Other numbers, such as Money, are not bounded here.
                if (kv.Key == "Hunger" || kv.Key == "Mental")
                {
                    if(status.intValue < 0)
                        status.intValue = 0;
                    if(status.intValue > 100)
                        status.intValue = 100;
                }
            }
            else if(status is BooleanStatus)
            {
                status.boolValue = kv.Value.GetResult();
            }
        }
        // A node with a receipt also needs a Money effect, because the receipt amount is read from
        // resultDic["Money"] and a missing key throws.
        if(receipt !=null)
        {
            ReceiptManager.instance.AddReceipt(receiptType, receipt, (int)resultDic["Money"].GetValue());
        }
        
    }
}

public class SceneEvent : DialogueNode
{
    public string sceneId;

    /// <summary>
    /// Scene is a required child. The base GetNextId is kept, so no successor id can be reached
    /// from this node.
    /// </summary>
    public static SceneEvent ParseXml(XmlNode xml)
    {
        SceneEvent e = new SceneEvent();
        e.id = xml.Attributes["id"].Value;
        e.important = xml.Attributes["important"] == null ? 0 : int.Parse(xml.Attributes["important"].Value);
        e.sceneId = xml.SelectSingleNode("Scene").InnerText;
        return e;
    }
}

public class HideNode : DialogueNode
{
    public string objectId;
    public string nextId;
    /// <summary>
    /// Object and Next are required: SelectSingleNode returns null for a missing child, and reading
    /// its InnerText then throws. The same applies to the required children of the picture, NPC and
    /// mail nodes below.
    /// </summary>
    public static HideNode ParseXml(XmlNode xml)
    {
        HideNode n = new HideNode();
        n.id = xml.Attributes["id"].Value;
        n.important = xml.Attributes["important"] == null ? 0 : int.Parse(xml.Attributes["important"].Value);
        n.objectId = xml.SelectSingleNode("Object").InnerText;
        n.nextId = xml.SelectSingleNode("Next").InnerText;
        return n;
    }
    public override string GetNextId()
    {
        return nextId;
    }
}

public class ShowPictureNode : DialogueNode
{
    public string pictureName;
    public string nextId;
    public static ShowPictureNode ParseXml(XmlNode xml)
    {
        ShowPictureNode n = new ShowPictureNode();
        n.id = xml.Attributes["id"].Value;
        n.important = xml.Attributes["important"] == null ? 0 : int.Parse(xml.Attributes["important"].Value);
        n.pictureName = xml.SelectSingleNode("Picture").InnerText;
        n.nextId = xml.SelectSingleNode("Next").InnerText;
        return n;
    }
    public override string GetNextId()
    {
        return nextId;
    }
}

public class HidePictureNode : DialogueNode
{
    public string nextId;
    public static HidePictureNode ParseXml(XmlNode xml)
    {
        HidePictureNode n = new HidePictureNode();
        n.id = xml.Attributes["id"].Value;
        n.important = xml.Attributes["important"] == null ? 0 : int.Parse(xml.Attributes["important"].Value);
        n.nextId = xml.SelectSingleNode("Next").InnerText;
        return n;
    }
    public override string GetNextId()
    {
        return nextId;
    }
}


public class DirNpcNode : DialogueNode
{
    public string nextId;
    public string npc;
    public static DirNpcNode ParseXml(XmlNode xml)
    {
        DirNpcNode n = new DirNpcNode();
        n.id = xml.Attributes["id"].Value;
        n.important = xml.Attributes["important"] == null ? 0 : int.Parse(xml.Attributes["important"].Value);
        n.npc = xml.SelectSingleNode("Npc").InnerText;
        n.nextId = xml.SelectSingleNode("Next").InnerText;
        return n;
    }
    public override string GetNextId()
    {
        return nextId;
    }
}

public class ShowMailNode : DialogueNode
{
    public string nextId;
    public static ShowMailNode ParseXml(XmlNode xml)
    {
        ShowMailNode n = new ShowMailNode();
        n.id = xml.Attributes["id"].Value;
        n.important = xml.Attributes["important"] == null ? 0 : int.Parse(xml.Attributes["important"].Value);
        n.nextId = xml.SelectSingleNode("Next").InnerText;
        return n;
    }
    public override string GetNextId()
    {
        return nextId;
    }
}


/// <summary>
/// Base of the expression tree and home of its parser. From loosest to tightest binding the grammar
/// is: ||, then &amp;&amp;, then at most one relational operator, then + and - with an optional
/// leading minus, then * and /, then numbers, parenthesized groups, ! and status names. Binary
/// levels loop, so a - b - c groups as (a - b) - c.
/// </summary>
public class Expression
{
    /// <summary>
    /// Static cursor into the current token stream. Every parse helper advances this one shared
    /// field, so parsing is not reentrant.
    /// </summary>
    private static System.Text.RegularExpressions.Match match;
    private static string[] relOp = new string[]
    {
        "==", "!=", "<=", ">=", "<", ">"
    };
    private static string[] andOp = new string[]
    {
        "&&"
    };
    private static string[] orOp = new string[]
    {
        "||"
    };
    private static string[] addOp = new string[] 
    {
        "+", "-"
    };
    private static string[] mulOp = new string[] 
    {
        "*", "/"
    };
    /// <summary>
    /// Defaults for node types where an evaluation has no meaning: false, 0 and EType.Null.
    /// </summary>
    public virtual bool GetResult()
    {
        return false;
    }
    public virtual float GetValue()
    {
        return 0;
    }
    public virtual EType GetEType()
    {
        return EType.Null;
    }
    /// <summary>
    /// The input is trimmed because peek does not skip spaces, so a leading space would become the
    /// first token. Runs of spaces form their own tokens, which nextToken discards. Characters the
    /// pattern does not match are passed over by the regex scan. For example, 'Money &gt;= 10
    /// &amp;&amp; !A' gives the tokens Money, &gt;=, 10, &amp;&amp;, !, A and the tree
    /// And(GreaterEqual(Money, 10), Not(A)).
    /// </summary>
    public static Expression ParseString(string s)
    {
        string pattern = ">=|<=|==|!=|<|\\+|-|\\*|/|>|!|(\\ )+|&&|\\|\\||[()]|([a-zA-Z0-9_.]+)|([0-9.]+)";
        match = System.Text.RegularExpressions.Regex.Match(s.Trim(), pattern);
        return expression();
    }
    static string peek()
    {
        if (match != null && match.Success)
        {
            return match.Value;
        }
        return null;
    }
    /// <summary>
    /// Returns the current token, then moves past it and past any whitespace-run tokens that
    /// follow. At the end of input it returns null and sets match to null; after that, peek also
    /// returns null.
    /// </summary>
    static string nextToken()
    {
        if (match != null && match.Success)
        {
            string value = match.Value;
            match = match.NextMatch();
            while (match.Success && match.Value.Contains(" "))
            {
                match = match.NextMatch();
            }
            return value;
        }
        else
        {
            // error
            match = null;
        }
        return null;
    }
    public static EIdent ident()
    {
        string name = nextToken();
        return new EIdent(name);
    }
    public static ENumber number()
    {
        string t = nextToken();
        // InvariantCulture keeps '.' as the decimal separator regardless of the device locale, so
        // 1.5 parses the same everywhere.
        float num = float.Parse(t, System.Globalization.CultureInfo.InvariantCulture);
        ENumber eNum = new ENumber();
        eNum.num = num;
        return eNum;
    }

    /// <summary>
    /// Chooses by the peeked token: digits and dots make an ENumber, ( parses a nested expression
    /// and expects ), ! wraps the next factor in an EUnOp, and anything else becomes an EIdent. It
    /// returns null at the end of input or when the closing parenthesis is missing, and the caller
    /// then holds a null operand.
    /// </summary>
    public static Expression factor()
    {
        string t = peek();
        if( t == null)
        {
            return null;
        }
        // This number test must run before the identifier fallback, because the identifier pattern
        // also matches digits.
        if (System.Text.RegularExpressions.Regex.Match(t, "^([0-9.\\-]+)$").Success)
        {
            return number();
        }
        else if (t == "(")
        {
            nextToken();
            Expression simpleexpr = expression();
            string s = nextToken();
            if (s == ")")
            {
                return simpleexpr;
            }
            else
            {
                return null;
            }
        }
        else if (t == "!")
        {
            nextToken();
            return new EUnOp(t, factor());
        }
        else
        {
            return ident();
        }
    }
    public static Expression term3()
    {
        Expression e1 = factor();
        string op = peek();
        while (op != null && System.Array.IndexOf(mulOp, op) >= 0)
        {
            nextToken();
            Expression e2 = factor();
            e1 = new EBinOp(op, e1, e2);
            op = peek();
        }
        return e1;
    }
    /// <summary>
    /// A single leading minus negates only the first term3, so -a + b parses as (-a) + b.
    /// </summary>
    public static Expression term2()
    {
        string op = peek();
        bool isMinus = false;
        if (op == "-")
        {
            nextToken();
            isMinus = true;
        }
        Expression e1 = term3();
        if(isMinus)
            e1 = new EUnOp("-", e1);
        op = peek();
        while (op != null && System.Array.IndexOf(addOp, op) >= 0)
        {
            nextToken();
            Expression e2 = term3();
            e1 = new EBinOp(op, e1, e2);
            op = peek();
        }
        return e1;
    }
    /// <summary>
    /// At most one relational operator is read here, so in a &lt; b &lt; c the trailing &lt; c is
    /// left unread and ParseString ignores it.
    /// </summary>
    public static Expression term1()
    {
        Expression e1 = term2();
        string op = peek();
        if (op != null && System.Array.IndexOf(relOp, op) >= 0)
        {
            nextToken();
            Expression e2 = term2();
            e1 = new EBinOp(op, e1, e2);
            op = peek();
        }
        return e1;
    }
    public static Expression simpleexpr()
    {
        Expression result = term1();
        string op = peek();
        while (op != null && System.Array.IndexOf(andOp, op) >= 0)
        {
            nextToken();
            result = new EBinOp(op, result, term1());
            op = peek();
        }
        return result;
    }
    /// <summary>
    /// &amp;&amp; binds tighter than ||, because each || operand is a whole simpleexpr; a || b
    /// &amp;&amp; c parses as a || (b &amp;&amp; c).
    /// </summary>
    public static Expression expression()
    {
        Expression result = simpleexpr();
        string op = peek();
        while (op != null && System.Array.IndexOf(orOp, op) >= 0)
        {
            nextToken();
            result = new EBinOp(op, result, simpleexpr());
            op = peek();
        }
        return result;
    }
}

public class ENumber : Expression
{
    public float num;
    public override EType GetEType()
    {
        return EType.Number;
    }
    public override float GetValue()
    {
        return num;
    }
}

public class EIdent : Expression
{
    public string id;
    public Status status;

    /// <summary>
    /// Binds to the StatusManager status at parse time, and only while the game is playing. A name
    /// missing from statusDic logs an error and then the indexer throws. Outside play mode, status
    /// stays null and GetEType reports Null.
    /// </summary>
    public EIdent(string id)
    {
        this.id = id;
        if (Application.isPlaying)
        {
            if (!StatusManager.instance.statusDic.ContainsKey(id))
                Debug.LogError("no " + id + " in status Dic");
            this.status = StatusManager.instance.statusDic[id];
        }

    }

    public override EType GetEType()
    {
        if (status == null)
        {
            return EType.Null;
        }
        return status.GetEType();
    }
    
    /// <summary>
    /// Returns the intValue of a numeric status as a float; any other status type gives 0.
    /// </summary>
    public override float GetValue()
    {
        if(this.status.GetEType() == EType.Number)
        {
            return this.status.intValue;
        }
        return 0;
    }

    public override bool GetResult()
    {
        if (this.status.GetEType() == EType.Boolean)
        {
            return this.status.boolValue;
        }
        return false;
    }

}

public class EUnOp : Expression
{
    public enum Op
    {
        Not = 0,
        Minus = 1
    }
    public Op oper;
    public Expression exp;
    public EUnOp(string op, Expression exp)
    {
        if (op == "!")
            this.oper = Op.Not;
        else if (op == "-")
            this.oper = Op.Minus;
        this.exp = exp;
    }

    /// <summary>
    /// The type follows the operator: ! is Boolean and - is Number. A null operand gives false from
    /// GetResult and 0 from GetValue.
    /// </summary>
    public override EType GetEType()
    {
        if (oper == Op.Not)
            return EType.Boolean;
        else if (oper == Op.Minus)
            return EType.Number;
        
        return EType.Null;
    }

    public override bool GetResult()
    {
        if (this.exp == null)
            return false;
        return !this.exp.GetResult();
    }
    public override float GetValue()
    {
        if (this.exp == null)
            return 0;
        return -this.exp.GetValue();

    }


}

public class EBinOp : Expression
{
    public enum Op
    {
        GreaterEqual = 0,
        Greater = 1,
        LesserEqual = 2,
        Lesser = 3,
        Equal = 4,
        NotEqual = 5,
        Or = 6,
        And = 7,
        Mul = 8,
        Div = 9,
        Add = 10,
        Minus = 11
    }
    public Op oper;
    public Expression rhs;
    public Expression lhs;
    public EBinOp(string op, Expression lhs, Expression rhs)
    {
        switch (op)
        {
            case ">=":
                this.oper = Op.GreaterEqual;
                break;
            case "<=":
                this.oper = Op.LesserEqual;
                break;
            case ">":
                this.oper = Op.Greater;
                break;
            case "<":
                this.oper = Op.Lesser;
                break;
            case "==":
                this.oper = Op.Equal;
                break;
            case "!=":
                this.oper = Op.NotEqual;
                break;
            case "&&":
                this.oper = Op.And;
                break;
            case "||":
                this.oper = Op.Or;
                break;
            case "*":
                this.oper = Op.Mul;
                break;
            case "/":
                this.oper = Op.Div;
                break;
            case "+":
                this.oper = Op.Add;
                break;
            case "-":
                this.oper = Op.Minus;
                break;
        }
        this.rhs = rhs;
        this.lhs = lhs;
    }

    /// <summary>
    /// Arithmetic operators report Number; comparisons and logical operators report Boolean.
    /// IfNode.GetBool only evaluates when it sees Boolean.
    /// </summary>
    public override EType GetEType()
    {
        switch (this.oper)
        {
            case Op.Mul:
            case Op.Div:
            case Op.Add:
            case Op.Minus:
                return EType.Number;
            default:
                return EType.Boolean;
        }
    }

    /// <summary>
    /// Chooses boolean or numeric comparison from the type of the right operand. For A &amp;&amp; B
    /// with boolean statuses, both sides use GetResult, while Money &gt; 50 compares Money's value
    /// with 50 as floats. In the boolean branch only ==, !=, || and &amp;&amp; apply, and
    /// relational operators give false; in the numeric branch &amp;&amp; and || give false. Both
    /// sides are always evaluated, so there is no short-circuiting.
    /// </summary>
    public override bool GetResult()
    {
        if (this.rhs == null || this.lhs == null)
            return false;
        if (rhs.GetEType() == EType.Boolean)
        {
            bool rbool = this.rhs.GetResult();
            bool lbool = this.lhs.GetResult();
            switch (this.oper)
            {
                case Op.Equal:
                    return rbool == lbool;
                case Op.NotEqual:
                    return rbool != lbool;
                case Op.Or:
                    return rbool || lbool;
                case Op.And:
                    return rbool && lbool;
                default:
                    return false;
            }
        }
        else
        {
            float lval = this.lhs.GetValue();
            float rval = this.rhs.GetValue();
            switch (this.oper)
            {
                case Op.Equal:
                    return lval == rval;
                case Op.Greater:
                    return lval > rval;
                case Op.GreaterEqual:
                    return lval >= rval;
                case Op.Lesser:
                    return lval < rval;
                case Op.LesserEqual:
                    return lval <= rval;
                case Op.NotEqual:
                    return lval != rval;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Division by zero follows float rules and yields infinity or NaN instead of throwing.
    /// Comparison and logical nodes return 0 here.
    /// </summary>
    public override float GetValue()
    {
        float lval = this.lhs.GetValue();
        float rval = this.rhs.GetValue();
        switch (this.oper)
        {
            case Op.Add:
                return lval + rval;
            case Op.Minus:
                return lval - rval;
            case Op.Mul:
                return lval * rval;
            case Op.Div:
                return lval / rval;
            default:
                return 0;
        }
    }


}

public class IfNode
{
    Expression exp;
    public IfNode(Expression exp)
    {
        this.exp = exp;
    }

    public static IfNode ParseXml(XmlNode xml)
    {
        return new IfNode(Expression.ParseString(xml.InnerText));
    }
    /// <summary>
    /// Returns false without evaluating when the top node is not Boolean, for example a bare number
    /// or a status name bound to a numeric status. Otherwise it calls StatusManager.SetProb before
    /// each evaluation.
    /// </summary>
    public bool GetBool()
    {

        if (exp.GetEType() != EType.Boolean)
        {
            return false;
        }
        else
        {
            StatusManager.instance.SetProb();
            return exp.GetResult();
        }
    }
}

/// <summary>
/// Immutable pair with value equality on both components, using the default comparers, so equal
/// pairs hash alike and can serve as dictionary keys. The hash is the first component's hash times
/// 37 plus the second's; for the int pair (2, 5) that is 79.
/// </summary>
public sealed class Pair<TFirst, TSecond>
: System.IEquatable<Pair<TFirst, TSecond>> {
    private readonly TFirst first;
    private readonly TSecond second;

    public Pair(TFirst first, TSecond second) {
        this.first = first;
        this.second = second;
    }

    public TFirst First {
        get { return first; }
    }
    public TSecond Second {
        get { return second; }
    }

    public bool Equals(Pair<TFirst, TSecond> other) {
        if( other == null )
            return false;
        return (EqualityComparer<TFirst>.Default.Equals(this.First, other.First) && EqualityComparer<TSecond>.Default.Equals(this.Second, other.Second));
    }
    
    /// <summary>
    /// A null argument, or any object that is not this pair type, becomes null through the as cast
    /// and compares unequal.
    /// </summary>
    public override bool Equals(object o) {
        return Equals(o as Pair<TFirst, TSecond>);
    }

    public override int GetHashCode() {
        return EqualityComparer<TFirst>.Default.GetHashCode(first)*37 +
          EqualityComparer<TSecond>.Default.GetHashCode(second);
    }
}
