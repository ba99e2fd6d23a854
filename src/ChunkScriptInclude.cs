/*
 * Loads an include script whose XML root may contain only "steps" elements, and any other child of
 * the root throws. Each child of a "steps" element is parsed through ChunkScriptStep.ReadStepNode
 * and appended to the inherited Steps list, in document order.
 */
using System;
using System.Xml;

/// <summary>
/// The base ChunkScriptInclude is just a pointer to other script steps.
/// </summary>
public class ChunkScriptInclude : ChunkScript {
	public ChunkScriptInclude(Region Region, DungeonMetadata Dungeon, string Filename, bool OpenImmediately) : base( Region, Dungeon, Filename, OpenImmediately ) {
	}

	protected override void ProcessLoadedXml( Region Region, DungeonMetadata Dungeon, XmlElement Root ) {
		XmlNodeList NodeList = Root.ChildNodes;
		for ( int i = 0; i < NodeList.Count; i++ ) {
			XmlNode node = NodeList[i];
			if ( node.Name == "steps" ) {
				this.ProcessLoadedSteps( Region, Dungeon, node );
				continue;
			}
				throw new Exception( "Unknown node name '" + node.Name + "'" );
		}
	}

	private void ProcessLoadedSteps(Region Region, DungeonMetadata Dungeon, XmlNode StepNode ) {
		XmlNodeList NodeList = StepNode.ChildNodes;
		for ( int i = 0; i < NodeList.Count; i++ ) {
			XmlNode node = NodeList[i];
			// Comment nodes are skipped so they never reach the step parser.
			if ( node.NodeType == XmlNodeType.Comment )
				continue;
			ChunkScriptStep Step = ChunkScriptStep.ReadStepNode( Region, Dungeon, node, this.Filename );
			// A null result from the step parser is dropped rather than stored.
			if ( Step != null )
				this.Steps.Add( Step );
		}
	}
}
