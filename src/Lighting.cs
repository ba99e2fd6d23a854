/*
 * Darkens the screen at night and lights it back up around glowing things. UpdateNonSim moves the
 * shared darkness value toward its goal on each call. StartLightingPass empties the light list and
 * turns the pass on only while darkness is above zero. UpdateBrightness queues lights while the
 * pass is on. RenderLightsToTexture then draws each queued light as an additive quad and empties
 * the list, so within a frame the calls follow that order.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The darkness pass over a chunk at night. UpdateNonSim eases the darkness toward its goal (dark at night by the
/// world's lighting clock, clear by day); each frame StartLightingPass clears the lights, the game adds one per
/// glowing entity with UpdateBrightness, and RenderLightsToTexture draws each light's image (by LightType) at its
/// size through the light sprites, after the camera has rendered.
/// </summary>
public class Lighting
{
    public static Lighting Instance = new Lighting();

    public static GameImage imgLight = null;
    public static GameImage imgLightDim = null;
    public static GameImage imgLightVeryDim = null;
    public static GameImage imgLightSquared = null;
    public static GameImage imgLightDimSquared = null;

    public SpriteObject screenSizeSprite = null;
    public SpriteObject extraLightingSprite256 = null;
    public SpriteObject extraLightingSprite512 = null;
    public SpriteObject extraLightingSprite1024 = null;

    public bool ShouldRunLightingPass = false;

    /// <summary>
    /// Darkness alpha at full night. It is also the size of one full swing, which takes
    /// SECONDS_TO_CHANGE seconds.
    /// </summary>
    private const float NIGHT_DARKNESS = 0.75f;
    private const float SECONDS_TO_CHANGE = 2f;
    private float darkness = 0f;
    private float lastUpdateTime = -1f;

    private struct Light
    {
        public ShaderType ShaderType;
        public int X, Y, Size;
        public Color Color;
        public LightType Type;
    }
    private readonly List<Light> lights = new List<Light>();

    private Lighting()
    {
    }

    public float GetDarknessAlpha()
    {
        return this.darkness;
    }

    public void UpdateNonSim()
    {
        float now = Time.time;
        // The step is the fraction of SECONDS_TO_CHANGE that has elapsed. The first call uses 1,
        // so darkness lands on its goal at once. For example, 0.5 s later the step is 0.25, which
        // moves darkness 0.1875 toward the goal.
        float step = this.lastUpdateTime < 0f ? 1f : ( now - this.lastUpdateTime ) / SECONDS_TO_CHANGE;
        this.lastUpdateTime = now;
        // With no World the goal is 0, so the screen clears.
        float goal = World.Instance != null && World.Instance.GetIsCurrentTimeOfDayDuringNightForLightingPurposesNonSim() ? NIGHT_DARKNESS : 0f;
        if ( this.darkness < goal ) this.darkness = Mathf.Min( goal, this.darkness + step * NIGHT_DARKNESS );
        else if ( this.darkness > goal ) this.darkness = Mathf.Max( goal, this.darkness - step * NIGHT_DARKNESS );
    }

    public void StartLightingPass()
    {
        this.lights.Clear();
        this.ShouldRunLightingPass = this.darkness > 0f;
    }

    /// <summary>
    /// Adds a light centred at X, Y (screen pixels) Size pixels across.
    /// </summary>
    public void UpdateBrightness( ShaderType ShaderType, int X, int Y, Color LightColor, LightType Type, int ZOffset, int Size )
    {
        // Lights are dropped while the pass is off, or when their size is zero or less.
        if ( !this.ShouldRunLightingPass || Size <= 0 ) return;
        Light light;
        light.ShaderType = ShaderType;
        light.X = X;
        light.Y = Y;
        light.Size = Size;
        light.Color = LightColor;
        light.Type = Type;
        this.lights.Add( light );
    }

    public void RenderLightsToTexture( UnityRenderer R )
    {
        if ( !this.ShouldRunLightingPass ) return;
        for ( int i = 0; i < this.lights.Count; i++ )
        {
            Light light = this.lights[i];
            GameImage image = GetImage( light.Type );
            // Picks the smallest sprite that fits: a size of 300 uses the 512 sprite, and anything
            // above 512 uses the 1024 one.
            SpriteObject sprite = light.Size <= 256 ? this.extraLightingSprite256 : light.Size <= 512 ? this.extraLightingSprite512 : this.extraLightingSprite1024;
            if ( image == null || sprite == null || image.CheckIfNeedsToLoad() ) continue;
            float half = light.Size / 2f;
            float left = light.X - half;
            // Screen Y runs down but the quad's y runs up, so Y is flipped. With ActualHeight
            // 1080, Y 100 and Size 200, bottom is 880 and the quad spans 880 to 1080.
            float bottom = Game.Instance.ActualHeight - light.Y - half;
            sprite.Vertices[0] = new Vector3( left, bottom + light.Size, 0f );
            sprite.Vertices[1] = new Vector3( left, bottom, 0f );
            sprite.Vertices[2] = new Vector3( left + light.Size, bottom, 0f );
            sprite.Vertices[3] = new Vector3( left + light.Size, bottom + light.Size, 0f );
            sprite.ApplyVertices();
            sprite.SetColor( light.Color, light.Color );
            // Sets the additive pass that DrawMeshNow draws with. The one sprite mesh is rewritten
            // for each light and drawn immediately.
            image.GetMaterial( FinalShaderType.Additive, true ).SetPass( 0 );
            Graphics.DrawMeshNow( sprite.mesh, new Vector3( 0f, 0f, 0f ), Quaternion.identity );
        }
        this.lights.Clear();
    }

    private static GameImage GetImage( LightType Type )
    {
        switch ( Type )
        {
            case LightType.Dim: return imgLightDim;
            case LightType.VeryDim: return imgLightVeryDim;
            case LightType.Squared: return imgLightSquared;
            case LightType.DimSquared: return imgLightDimSquared;
            default: return imgLight;
        }
    }
}
