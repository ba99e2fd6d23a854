/*
 * Runs randomly chosen XML sub-scripts from a folder against a chunk, as one step of a larger
 * chunk script. ReadFromNode works out the folder, an optional single file, the count ranges, the
 * batch size and the node-type filters from XML attributes. Execute checks the chunk and the
 * filters, builds the candidate list on its first call and keeps it, then draws scripts at random
 * and runs the whole drawn list several times. ExecuteScript runs each drawn script's steps in
 * turn and logs any step that takes over 100 ms.
 */
using System.IO;
using System.Xml;

public class ChunkScriptStep_InvokeUnboundedSubChunkScript : ChunkScriptStep
{

    /// <summary>
    /// Each pair of bounds is inclusive. The defaults of 1 mean one script is drawn and the list
    /// runs once.
    /// </summary>
    private int MinimumNumberToExecute = 1;
    private int MaximumNumberToExecute = 1;
    /// <summary>
    /// Number of consecutive runs between resets of the top-left point and the AddPOI flag in
    /// Execute.
    /// </summary>
    private int BatchSize = 1;
    private int MinimumNumberOfTimesToExecuteEach = 1;
    private int MaximumNumberOfTimesToExecuteEach = 1;
    /// <summary>
    /// Stays null until the first Execute, which fills it. After that it is kept for later calls,
    /// even if it came out empty.
    /// </summary>
    private System.Collections.Generic.List<SubChunkScript> PossibleSubScripts = null;
    /// <summary>
    /// Reused and cleared on each Execute.
    /// </summary>
    private System.Collections.Generic.List<SubChunkScript> ChosenSubScripts = new System.Collections.Generic.List<SubChunkScript>();
    /// <summary>
    /// Null or empty means no filter is applied.
    /// </summary>
    private System.Collections.Generic.List<DungeonNodeType> RestrictedToDungeonNodeTypes = null;
    private System.Collections.Generic.List<DungeonNodeType> AnyButDungeonNodeTypes = null;


    /// <summary>
    /// Full path built by ReadFromNode. overridingfilename already includes ".xml".
    /// </summary>
    private string folderToLoadFrom = "";
    private string overridingfilename = "";

    public override void ReadFromNode( Region Region,
                                         DungeonMetadata Dungeon,
                                         XmlNode Node )
    {
        var category = Node.Attributes["category"] == null ? "" : Node.Attributes["category"].Value;

        // With region="A" and category="B" the folder is CurrentDirectory + "Logic/Regions/A/B/".
        // With neither attribute it is CurrentDirectory + "Logic/IntraChunk/".
        folderToLoadFrom = "Logic/IntraChunk/";
        XmlAttribute attribute = Node.Attributes["region"];
        if (attribute != null)
            folderToLoadFrom = "Logic/Regions/" + attribute.Value + "/";

        folderToLoadFrom = Configuration.CurrentDirectory + folderToLoadFrom + (category == "" ? "" : category + "/");

        // Returning here leaves every later setting at its default, including no override file.
        // Execute then finds the folder missing, reports it and does nothing.
        if (!Directory.Exists(folderToLoadFrom))
        {
            ZenmevelGUIManager.Instance.AddLocalMessage("Could not find folder " + folderToLoadFrom + " for sub chunk script!", ColorMath.LightRed);
            ZenmevelDebugging.ZenmevelDebugLog("Could not find folder " + folderToLoadFrom + " for sub chunk script!", Verbosity.Displayed);
            return;
        }

        // The attribute names a file in the same folder and is given without its extension.
        attribute = Node.Attributes["overridingfilename"];
        if (attribute != null)
            overridingfilename = Node.Attributes["overridingfilename"].Value + ".xml";

        // Convert.ToInt32 throws on text that is not a whole number.
        attribute = Node.Attributes["minimum_number_to_execute"];
        if (attribute != null)
            this.MinimumNumberToExecute = System.Convert.ToInt32(attribute.Value);

        attribute = Node.Attributes["maximum_number_to_execute"];
        if (attribute != null)
            this.MaximumNumberToExecute = System.Convert.ToInt32(attribute.Value);


        attribute = Node.Attributes["min_number_times_to_execute_each"];
        if (attribute != null)
            this.MinimumNumberOfTimesToExecuteEach = System.Convert.ToInt32(attribute.Value);

        attribute = Node.Attributes["max_number_times_to_execute_each"];
        if (attribute != null)
            this.MaximumNumberOfTimesToExecuteEach = System.Convert.ToInt32(attribute.Value);

        attribute = Node.Attributes["batch_size"];
        if (attribute != null)
            this.BatchSize = System.Convert.ToInt32(attribute.Value);

        // The lists are only allocated when their attribute is present, so null means no filter.
        attribute = Node.Attributes["restricted_to_node_types"];
        if (attribute != null)
        {
            this.RestrictedToDungeonNodeTypes = new System.Collections.Generic.List<DungeonNodeType>();
            ChunkScript.ParseCommaDelimitedStringIntoDungeonNodeTypeList(attribute.Value, this.RestrictedToDungeonNodeTypes);
        }
        attribute = Node.Attributes["any_but_node_types"];
        if (attribute != null)
        {
            this.AnyButDungeonNodeTypes = new System.Collections.Generic.List<DungeonNodeType>();
            ChunkScript.ParseCommaDelimitedStringIntoDungeonNodeTypeList(attribute.Value, this.AnyButDungeonNodeTypes);
        }
    } //ReadFromNode

    protected override void Execute( Chunk Chunk,
                                     ChunkScriptContext OuterContext,
                                     MersenneTwister Random )
    {
        // Loading and running sub-scripts later needs the Region and the Dungeon, so a chunk
        // missing any link in that chain is skipped.
        if (Chunk == null || Chunk.Region == null || Chunk.Metadata == null || Chunk.Metadata.DungeonNode == null || Chunk.Metadata.DungeonNode.Dungeon == null)
            return;



        // The node type must be in the allowed list. The excluded list is checked after this, so a
        // type in both lists is rejected.
        if (this.RestrictedToDungeonNodeTypes != null && this.RestrictedToDungeonNodeTypes.Count > 0)
        {
            if (!this.RestrictedToDungeonNodeTypes.Contains(Chunk.Metadata.DungeonNode.EffectiveNodeTypeForRestrictions))
                return;
        }
        if (this.AnyButDungeonNodeTypes != null && this.AnyButDungeonNodeTypes.Count > 0)
        {
            if (this.AnyButDungeonNodeTypes.Contains(Chunk.Metadata.DungeonNode.EffectiveNodeTypeForRestrictions))
                return;
        }

        // Candidates are built lazily because only Execute has the Region and Dungeon that
        // SubChunkScript needs. ExecuteScript opens each file through OpenFileIfNotOpened.
        if (this.PossibleSubScripts == null)
        {
            this.PossibleSubScripts = new System.Collections.Generic.List<SubChunkScript>();

            // An override gives exactly one candidate and skips the folder scan and the list
            // expansion.
            if (overridingfilename != "")
            {
                this.PossibleSubScripts.Add(new SubChunkScript(Chunk.Region,
                                                               Chunk.Metadata.DungeonNode.Dungeon,
                                                               folderToLoadFrom + overridingfilename,
                                                               false));
            }
            else if (Directory.Exists(folderToLoadFrom))
            {
                // Only .xml files directly in the folder are read, not those in subfolders.
                var files = Directory.GetFiles(folderToLoadFrom, "*.xml", SearchOption.TopDirectoryOnly);
                for (int i = 0; i < files.Length; i++)
                {
                    this.PossibleSubScripts.Add(new SubChunkScript(Chunk.Region,
                                                                    Chunk.Metadata.DungeonNode.Dungeon,
                                                                    files[i],
                                                                    false));
                }
                Configuration.ExpandListToMinimumGoodSizeForRandomChoice(this.PossibleSubScripts);
            }
            else
            {
                ZenmevelDebugging.TellTheDeveloper("Missing directory: " + folderToLoadFrom);
            }
        }

        // No candidates means nothing runs.
        if (this.PossibleSubScripts.Count <= 0)
            return;

        // Min 1 and max 3 call Next(1, 4). When max is not above min, min is used as it is.
        int numberToExecute = this.MinimumNumberToExecute;
        if (this.MaximumNumberToExecute > this.MinimumNumberToExecute)
            numberToExecute = Random.Next(this.MinimumNumberToExecute,
                                          this.MaximumNumberToExecute + 1);

        int numberOfTimesToExecuteEach = this.MinimumNumberOfTimesToExecuteEach;
        if (this.MaximumNumberOfTimesToExecuteEach > this.MinimumNumberOfTimesToExecuteEach)
            numberOfTimesToExecuteEach = Random.Next(this.MinimumNumberOfTimesToExecuteEach,
                                                     this.MaximumNumberOfTimesToExecuteEach + 1);

        this.ChosenSubScripts.Clear();

        // Draws are with replacement, so one script can be chosen more than once. numberToExecute
        // can also exceed the number of candidates.
        for (int i = 0; i < numberToExecute; i++)
            this.ChosenSubScripts.Add(this.PossibleSubScripts[Random.Next(0, this.PossibleSubScripts.Count)]);

        // batchIndex is not reset between outer iterations. Batches therefore span passes over the
        // list.
        ZenmevelPoint topLeftOfRectangle = ZenmevelPoint.Create(-1, -1);
        int batchIndex = 0;
        bool AddPOI = true;

        // Total runs equal numberToExecute times numberOfTimesToExecuteEach. With 2 chosen
        // scripts, 3 passes and BatchSize 2, the six runs reset before runs 3 and 5. Runs 1, 3 and
        // 5 get AddPOI true.
        for (int iterationIndex = 0; iterationIndex < numberOfTimesToExecuteEach; iterationIndex++)
        {
            for (int script = 0; script < this.ChosenSubScripts.Count; script++)
            {
                // A BatchSize of 0 or less makes this true on every run, so every run gets a reset
                // point and AddPOI true.
                if ( batchIndex >= this.BatchSize )
                {
                    batchIndex = 0;
                    topLeftOfRectangle.X = -1;
                    topLeftOfRectangle.Y = -1;
                    AddPOI = true;
                }

                ExecuteScript(Chunk,OuterContext,Random,ref topLeftOfRectangle,this.ChosenSubScripts[script],AddPOI);
                batchIndex++;
                AddPOI = false;
            }
        } //for each expected iteration
    } //Execute


    /// <summary>
    /// Steps run against the context from OuterContext.CreateCopy(), not against OuterContext
    /// itself. The focal point is set to zero and flagged before the first step.
    /// </summary>
    void ExecuteScript(Chunk Chunk,ChunkScriptContext OuterContext,MersenneTwister Random, ref ZenmevelPoint topLeftOfRectangle, SubChunkScript ScriptToExecute, bool AddPOI)
    {
        ScriptToExecute.OpenFileIfNotOpened(Chunk.Region, Chunk.Metadata.DungeonNode.Dungeon);
        ChunkScriptContext context = OuterContext.CreateCopy();

        context.IntraChunkFocalPoint = ZenmevelPoint.ZeroZeroPoint;
        context.ShouldSetIntraChunkFocalPoint = true;
        long startTime;
        long endTime;
        long total;
        for ( int step = 0; step < ScriptToExecute.Steps.Count; step++ )
        {
            ChunkScriptStep chunkStep = ScriptToExecute.Steps[step];
            startTime = MapGenerator.timer.ElapsedMilliseconds;

            chunkStep.TryExecute(Chunk, context, Random);
            endTime = MapGenerator.timer.ElapsedMilliseconds;
            // A multiplayer server skips the timing log. Steps taking over 100 ms are logged under
            // their node name.
            if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
                continue;

            total = endTime - startTime;
            if (total > 100)
                ZenmevelDebugging.ZenmevelDebugLog(chunkStep.OriginalNodeName + " Elapsed MS: " + total,
                                                 DebugLogDestination.ChunkGenTimes, Verbosity.Silent);
        }
    }

}
