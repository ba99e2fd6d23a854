/*
 * Names the visual effect kinds that run outside the simulation, as ints running 0 through 136
 * without gaps. Length is declared last with no number, so it comes to 137, the count of every
 * effect including None.
 */
using UnityEngine;

/// <summary>
/// Values are packed many to a line, so check the numbering when adding one: the next effect must
/// take 137, placed directly after AmmoExplosion=136 and before Length, or Length stops matching
/// the member count.
/// </summary>
public enum NonSimEffectType : int
{
      /// <summary>
      /// None=0 is what an unset effect holds. Related effects are not numbered together, for
      /// example Wind=74 but Wind5=116, and MiasmaRing=30 but MiasmaBlast=117, so no numeric range
      /// picks out a family of effects.
      /// </summary>
      None=0
      ,DeathExplosion=1
      ,Dots=2
      ,FireDedicatedGlow=3
      ,ExplosionDusty=4
      ,ExplosionDustyNoDust=5
      ,ExplosionDustyNoExplosion=6
      ,Fire=7
      ,FireGasBlue=8
      ,FireGold=9
      ,FireRedSpark=10
      ,Teleport=11
      ,Hit=12
      ,HitB=13
      ,Magic=14
      ,MagicDedicatedGlow=15
      ,Sparkle=16
      ,SparkleDedicatedGlow=17
      ,PointOfInterestGlow=18
      ,UnderlyingDarkness=19
      ,IcyBurn=20
      ,CastSpell=21
      ,SunFlare=22
      ,Heal=23
      ,ElectricSpinSparks=24
      ,FireTouch=25
      ,HealMagicPoints=26
      ,WaterSplash=27
      ,IceA=28
      ,BallOfLight=29
      ,MiasmaRing=30,MiasmaRing2=31,MiasmaRing3=32
      ,LightWaveSpin=33
      ,FireB=34
      ,FireGoldOrange=35
      ,InvincibilityLightning=36
      ,WaterSpell=37
      ,InsectBurst=38
      ,IceShardTiny=39
      ,IceShardShatter=40
      ,LightningSpear=41
      ,EnemyDrop=42
      ,GlitterRainbow=43
      ,WarpGate=44,WarpGate2=45
      ,LeafySpell=46//crystals
      ,LightPulse=47
      ,MagicZip=48
      ,BlackSmoke=49
      ,ExplosiveEsper=50
      ,OctopusArms=51
      ,HighlandLights=52
      ,FlowerExplosion=53
      ,SquareFlame=54
      ,BubblesBurst=55
      ,Ember=56//props
      ,PotionPuff=57
      ,PotionShotLarge=58
      ,EnergyBomb=59,WaterPunch=60,IceBlock=61
      ,Feathers=62,Bone=63,Thorns=64,Insect=65,Mud=66,Earth=67,LightBall=68
      ,LightBall2=69,LightFlash=70,Lightning=71,Water=72,YellowSpark=73,Wind=74,Wind2=75
      ,WaterRing=76,SnowExplosion=77,Rock=78,Wind3=79,Wind4=80,LightFlash2=81,DoomEye=82
      ,Forest=83,KineticsBalls=84,BlueEnergy=85,PurpleEnergy=86,LightningJet=87,MiasmaStorm=88
      ,ExplosiveEarth=89,Feathers2=90,Feathers3=91,FirePuff=92,ThornGrowth=93,SolarImplosion=94
      ,Bacteria=95,AshySmoke=96,LightFlash3=97,Snow2=98,ThornsFancy=99,ThornGrowthFancy=100,LightFlash2Fancy=101
      ,WaterSplash2=102,WaterSplash3=103,Rock2=104,Meteor=105,RockBurst=106,GreenEnergy=107,GrassBall=108
      ,LightningRing=109,FireTriangle=110,MagmaOval=111,WhiteDwarf=112,EnergyGlobe=113,LightFlash4=114
      ,KineticsBalls2=115,Wind5=116,MiasmaBlast=117,IceFlash=118,IceTriangle=119,MoltenRocks=120,GravityWell=121
      ,MoltenRocks2=122,Feathers4=123,ForestBar=124,OceanOval=125,MiasmaBlast2=126,RainCloud=127
      ,MagicTierA=128,MagicTierB=129,MagicTierC=130,MagicTierD=131
      ,ForceField=132,LevelUpTotem=133,SwitchBlockade=134,OblivionCrystalMass=135,AmmoExplosion=136
      ,Length

    
}
