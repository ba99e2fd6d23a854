using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How an entity, ability or condition spawns a kind of NonSimEffect: how often, where relative to
/// the emitter, moving how. Each CreateEffect call counts the time and spawns when it is due.
/// </summary>
public class NonSimEffectSpawningProfile
{
    /// <summary>
    /// The effects made by the last CreateEffect call (callers that keep them copy and clear it).
    /// </summary>
    public static readonly List<NonSimEffect> NewlyCreatedNonSimEffects = new List<NonSimEffect>();

    public NonSimEffectTypeData TypeData;
    public float SecondsBetweenSpawns;
    public bool ShouldStayRelativeToEntity;
    public int NumberPerSpawn = 1;
    public int OffsetX;
    public int OffsetY;
    public int RandomSpreadX;
    public int RandomSpreadY;
    public float VelocityX;
    public float VelocityY;
    public float RotationSpeed;
    public float FramesPerSecond = 40f;
    public float Scale = 1f;
    public Color DiffuseColor = ColorMath.White;
    public ShaderType Shader = ShaderType.Normal;
    public bool IsLooping;

    private NonSimEffectSpawningProfile() { }
    public static NonSimEffectSpawningProfile Create( NonSimEffectType Type, float SecondsBetweenSpawns, bool ShouldStayRelativeToEntity )
    {
        return new NonSimEffectSpawningProfile()
        {
            TypeData = NonSimEffectTypeData.Lookup[(int)Type],
            SecondsBetweenSpawns = SecondsBetweenSpawns,
            ShouldStayRelativeToEntity = ShouldStayRelativeToEntity
        };
    }

    /// <summary>
    /// Counts the frame's time into AccumulatedSeconds and reports whether a spawn is due.
    /// </summary>
    private bool GetIsDue( ref float AccumulatedSeconds )
    {
        NewlyCreatedNonSimEffects.Clear();
        AccumulatedSeconds += Time.deltaTime;
        if ( AccumulatedSeconds < this.SecondsBetweenSpawns ) return false;
        AccumulatedSeconds = 0f;
        return true;
    }

    /// <summary>
    /// Spawns effects that follow the entity, at its location.
    /// </summary>
    public void CreateEffect( GameEntity Entity, float MovedX, float MovedY, ref float AccumulatedSeconds )
    {
        this.CreateEffect( Entity, ZenmevelPoint.Create( 0, 0 ), MovedX, MovedY, ref AccumulatedSeconds );
    }

    /// <summary>
    /// Spawns effects that follow the entity, at the given offset from it. FacingX/Y turn the
    /// configured offset and motion towards the way the emitter faces or moves.
    /// </summary>
    public void CreateEffect( GameEntity Entity, ZenmevelPoint RelativeOffset, float FacingX, float FacingY, ref float AccumulatedSeconds )
    {
        if ( !this.GetIsDue( ref AccumulatedSeconds ) ) return;
        if ( Entity == null || Entity.CurrentChunk == null ) return;
        for ( int i = 0; i < this.NumberPerSpawn; i++ )
        {
            NonSimEffect effect = this.CreateOne( Entity, Entity.CurrentLocation, FacingX, FacingY );
            effect.PositionedRelativeToEntity = Entity;
            effect.RelativeOffset = ZenmevelPoint.Create( effect.CurrentLocation.X - Entity.CurrentLocation.X + RelativeOffset.X,
                effect.CurrentLocation.Y - Entity.CurrentLocation.Y + RelativeOffset.Y );
            this.AddToChunk( Entity.CurrentChunk, effect );
        }
    }

    /// <summary>
    /// Spawns effects that stay where they are put, at Location in the chunk.
    /// </summary>
    public void CreateEffect( Chunk Chunk, GameEntity Emitter, ZenmevelPoint Location, float FacingX, float FacingY, ref float AccumulatedSeconds )
    {
        if ( !this.GetIsDue( ref AccumulatedSeconds ) ) return;
        if ( Chunk == null ) return;
        for ( int i = 0; i < this.NumberPerSpawn; i++ )
            this.AddToChunk( Chunk, this.CreateOne( Emitter, Location, FacingX, FacingY ) );
    }

    private NonSimEffect CreateOne( GameEntity Emitter, ZenmevelPoint Location, float FacingX, float FacingY )
    {
        float directionX = FacingX < 0f ? -1f : 1f;
        int x = Location.X + Mathf.RoundToInt( this.OffsetX * directionX );
        int y = Location.Y + this.OffsetY;
        if ( this.RandomSpreadX > 0 ) x += Random.Range( -this.RandomSpreadX, this.RandomSpreadX + 1 );
        if ( this.RandomSpreadY > 0 ) y += Random.Range( -this.RandomSpreadY, this.RandomSpreadY + 1 );
        NonSimEffect effect = NonSimEffect.Create( this.TypeData.Type, 0, ZenmevelPoint.Create( x, y ), this.VelocityX * directionX, this.VelocityY,
            0f, this.RotationSpeed, this.DiffuseColor, this.FramesPerSecond, directionX < 0f, this.Shader, false, this.IsLooping, this.Scale );
        if ( Emitter != null ) effect.EmittingEntityID = Emitter.PrimaryKeyID;
        return effect;
    }

    private void AddToChunk( Chunk Chunk, NonSimEffect Effect )
    {
        switch ( this.TypeData.NonSimEffectLevel )
        {
            case NonSimEffectLevel.BetweenParallax1And2: Chunk.NonSimEffectsBetweenParallax1And2.Add( Effect ); break;
            case NonSimEffectLevel.Background: Chunk.NonSimEffectsBackground.Add( Effect ); break;
            case NonSimEffectLevel.PreForeground: Chunk.NonSimEffectsPreForeground.Add( Effect ); break;
            default: Chunk.NonSimEffectsPreCentral.Add( Effect ); break;
        }
        NewlyCreatedNonSimEffects.Add( Effect );
    }
}
