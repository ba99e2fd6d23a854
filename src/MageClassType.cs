/*
 * Numbers mage classes in five tiers of ten after None=0, so a class value v lies in tier
 * (v-1)/10+1 with integer division; for example Lvl3_Floeturge=24 gives 23/10+1 = 3.
 */
using UnityEngine;

public enum MageClassType : int {
  None=0,
//TIER 1
  Lvl1_Lumbermancer=1, Lvl1_Stonebinder=2, Lvl1_Aquaurgist=3, Lvl1_Sleetlock=4, Lvl1_Apothekineticist=5,
  /// <summary>
  /// Tier 1 continues at 6 through 10; tier 2 starts at 11.
  /// </summary>
  Lvl1_Illuminologist=6, Lvl1_Forgician=7, Lvl1_Technozoologist=8, Lvl1_Draftlock=9, Lvl1_Entropicist=10, 
  
//TIER 2
  Lvl2_Silvacist=11, Lvl2_Pebbliviter=12, Lvl2_Littorist=13, Lvl2_Snowcerer=14, Lvl2_Staminist=15,
  Lvl2_Lucencer=16, Lvl2_Ashist=17, Lvl2_Featherologist=18, Lvl2_Zephyrlock=19, Lvl2_Terminist=20,
  
//TIER 3
  Lvl3_Timbermancer=21, Lvl3_Cragpeller=22, Lvl3_Hyetalist=23, Lvl3_Floeturge=24, Lvl3_Vervician=25,
  Lvl3_Scintillist=26, Lvl3_Lavalock=27, Lvl3_Plumicler=28, Lvl3_Tornamancer=29, Lvl3_Eradigist=30,

//TIER 4
  Lvl4_Thorncerer=31, Lvl4_Meteorist=32, Lvl4_Pluvician=33, Lvl4_Hailbinder=34, Lvl4_Vitacler=35,
  Lvl4_Sunbinder=36, Lvl4_Slagician=37, Lvl4_Feralist=38, Lvl4_Hurricanist=39, Lvl4_Oblivicist=40,

//TIER 5
  Lvl5_Thicketmaster=41, Lvl5_Mesalord=42, Lvl5_Hydrolock=43, Lvl5_Glacician=44, Lvl5_Vivancer=45,
  Lvl5_Radiantist=46, Lvl5_Cindermaster=47, Lvl5_Beastmaster=48, Lvl5_Boltlord=49, Lvl5_Annihilist=50,

/// <summary>
/// Length is 51: None plus five tiers of ten classes.
/// </summary>
Length
}
