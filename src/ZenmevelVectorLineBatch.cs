/*
 * Batches screen-space line segments into one discrete VectorLine for drawing. Calls follow a
 * fixed order: StartDefiningVectors allocates two points per expected line, AddVector fills them
 * one line at a time, and EndAddingVectors pushes the colors and draws. Clear destroys the line
 * and resets the bounds, and every batch created registers itself in the static lineBatches list.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Runtime.CompilerServices;

public class ZenmevelVectorLineBatch {
    public static List<ZenmevelVectorLineBatch> lineBatches = new List<ZenmevelVectorLineBatch>();

    public VectorLine vectorsObject = null;

    private int numberOfVectorsAlreadyDefined = 0;

    public DrawLayer DrawLayer = DrawLayer.BottommostHiddenJunkUnsorted;

    /// <summary>
    /// Leftmost X and highest flipped Y seen so far; any added X below 100000 or Y above 0 replaces
    /// them, and Clear restores both.
    /// </summary>
    public int MinX = 100000;
    public int MaxY = 0;

    public int OffsetX = 0;
    public int OffsetY = 0;

    private ZenmevelVectorLineBatch(DrawLayer DrawLayer) {
        this.DrawLayer = DrawLayer;
        lineBatches.Add(this);
    }

    public static ZenmevelVectorLineBatch Create(DrawLayer DrawLayer) {
        return new ZenmevelVectorLineBatch(DrawLayer);
    }

    public bool AddVector(int X1, int Y1, int X2, int Y2, float HalfThickness, Color DiffuseColor, DrawIn DrawIn) {
        return AddVector(X1, Y1, X2, Y2, HalfThickness, DiffuseColor, ShaderType.Normal, DrawIn, false);
    }

    /// <summary>
    /// Y values arrive measured from the top of the screen and are flipped to count from the
    /// bottom: with ActualHeight 1080, Y 100 becomes 980. Line n uses points 2n and 2n+1, and
    /// adding more lines than StartDefiningVectors allowed for throws.
    /// </summary>
    private bool AddVector(int X1, int Y1, int X2, int Y2, float HalfThickness, Color DiffuseColor, ShaderType ShaderType, DrawIn DrawIn, bool IsImmuneToOverallRotationsWithoutColorization) {
        if (DrawIn == DrawIn.GameUnits)
            throw new Exception("AddVector does not support drawing in GameUnits right now; need to work out how Y-flipping works there, since normally the vector stuff wants to start from the bottom of the screen not the top.");

        Y1 = Game.Instance.ActualHeight - Y1;
        Y2 = Game.Instance.ActualHeight - Y2;

        int pointIndex = numberOfVectorsAlreadyDefined * 2;
        if (!(pointIndex + 1 < vectorsObject.points2.Length))
            throw new Exception("AddVector:insufficient point array size! ReinitializeVectors was not called with a high enough number of lines.");

        vectorsObject.points2[pointIndex].x = X1;
        vectorsObject.points2[pointIndex].y = Y1;
        vectorsObject.points2[pointIndex + 1].x = X2;
        vectorsObject.points2[pointIndex + 1].y = Y2;

        Vector.SetColorForLine(vectorsObject, numberOfVectorsAlreadyDefined, DiffuseColor, false);
        Vector.SetHalfThicknessOfLine(vectorsObject, numberOfVectorsAlreadyDefined, HalfThickness);
        numberOfVectorsAlreadyDefined++;

        if (X1 < MinX) MinX = X1;
        if (X2 < MinX) MinX = X2;
        if (Y1 > MaxY) MaxY = Y1;
        if (Y2 > MaxY) MaxY = Y2;

        return true;
    }

    public bool GetHasVectorsDefined() {
        return numberOfVectorsAlreadyDefined > 0;
    }

    public void Clear() {
        if (vectorsObject != null) {
            Vector.DestroyLine(ref vectorsObject);
            vectorsObject = null;
        }
        MinX = 100000;
        MaxY = 0;
    }

    public void StartDefiningVectors(int ExpectedNumberOfLines) {
        Vector2[] points = new Vector2[ExpectedNumberOfLines * 2];
        for (int i = 0; i < points.Length; i++)
            points[i] = new Vector2(0f, 0f);

        vectorsObject = new VectorLine("ZenmevelVectorLineBatch.vectorsObject", points, ColorMath.White, 5f, LineType.Discrete);
        numberOfVectorsAlreadyDefined = 0;
    }

    public void EndAddingVectors() {
        Vector.UpdateLineColors(vectorsObject);
        Vector.DrawLine(vectorsObject);
    }

    /// <summary>
    /// Only records the offsets, replacing earlier values rather than adding to them.
    /// </summary>
    public void MoveAllPointsBy(int X, int Y) {
        OffsetX = X;
        OffsetY = Y;
    }
}
