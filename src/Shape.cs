/*
 * Holds the layer names and numbers shared by the movement code, the tetromino-like shape grids
 * and the factory that turns a grid into a block. CreateBlock builds one child per true cell with
 * its own sprite, rounded BoxCollider2D and BlockStepController, centres the cells on the parent,
 * then gives the parent a frictionless, non-rotating Rigidbody2D and a BlockPhysicsBehaviour. When
 * no grid is given, one is drawn at random from NamedShapes and its name is used. Row zero of each
 * grid is the top row and each true entry is a cell.
 */
using System;
using UnityEngine;

public static class Shape
{
    public static string DefaultLayerName = "Default";
    public static string CubeLayerName = "Kubs";
    public static string PlayerLayerName = "Player";
    public static string SemiSolidLayerName = "SemiSolid";
    public static string LadderLayerName = "PileOfPoo";

    /// <summary>
    /// Resolved once when the class initialises, from the names above; a name not defined in the
    /// project's layer settings resolves to -1.
    /// </summary>
    public static int DefaultLayer = LayerMask.NameToLayer(DefaultLayerName);
    public static int CubeLayer = LayerMask.NameToLayer(CubeLayerName);
    public static int PlayerLayer = LayerMask.NameToLayer(PlayerLayerName);
    public static int SemiSolidLayer = LayerMask.NameToLayer(SemiSolidLayerName);
    public static int LadderLayer = LayerMask.NameToLayer(LadderLayerName);

    /// <summary>
    /// Zero bounciness and friction, shared by every block's Rigidbody2D.
    /// </summary>
    public static PhysicsMaterial2D physicsMaterial = new PhysicsMaterial2D
    {
        bounciness = 0f,
        friction = 0f
    };

    public static bool[][] ShapeT = new bool[][]
        {
            new bool[] {true, true, true},
            new bool[] {false, true, false},
        };

    public static bool[][] ShapeL = new bool[][]
        {
            new bool[] {true, false},
            new bool[] {true, false},
            new bool[] {true, true},
        };

    public static bool[][] ShapeJ = new bool[][]
        {
            new bool[] {false, true},
            new bool[] {false, true},
            new bool[] {true, true},
        };

    public static bool[][] ShapeI = new bool[][]
        {
            new bool[] {true},
            new bool[] {true},
            new bool[] {true},
            new bool[] {true},
        };

    public static bool[][] ShapeS = new bool[][]
        {
            new bool[] {false, true, true},
            new bool[] {true, true, false},
        };

    public static bool[][] ShapeZ = new bool[][]
       {
            new bool[] {true, true, false},
            new bool[] {false, true, true},
       };

    public static bool[][] ShapeO = new bool[][]
        {
            new bool[] {true, true},
            new bool[] { true, true}
        };

    public static bool[][] ShapeBackslash = new bool[][]
        {
            new bool[] {true, false, false, false},
            new bool[] {false, true, false, false},
            new bool[] {false, false,  true, false },
            new bool[] {false, false,  false, true }
        };

    /// <summary>
    /// Pool for random picks; ShapeBackslash is not in it, so random blocks never take that shape.
    /// </summary>
    public static (string, bool[][])[] NamedShapes = new(string, bool[][])[]
    {
        (nameof(ShapeT), ShapeT),
        (nameof(ShapeL), ShapeL),
        (nameof(ShapeJ), ShapeJ),
        (nameof(ShapeI), ShapeI),
        (nameof(ShapeS), ShapeS),
        (nameof(ShapeZ), ShapeZ),
        (nameof(ShapeO), ShapeO),
    };

    /// <summary>
    /// Range with int arguments excludes the upper bound, so every index 0 to 6 is possible.
    /// </summary>
    public static (string, bool[][]) GetRandomNamedShape() =>
        NamedShapes[UnityEngine.Random.Range(0, NamedShapes.Length)];

    /// <summary>
    /// A shape passed without a name gets "Block"; with no shape, the random shape's name replaces
    /// any name given.
    /// </summary>
    public static GameObject CreateBlock(Sprite sprite, bool[][] shape = null, string name = null)
    {
        name = !string.IsNullOrEmpty(name) ? name : "Block";

        if (shape == null) {
            (name, shape) = GetRandomNamedShape();
        }

        var block = new GameObject(name);
        block.layer = Shape.CubeLayer;

        var verticalCubeCount = shape.Length;
        // Rows are centred vertically: 2 rows give middleY 0.5, so row 0 sits at y 0.5 and row 1
        // at y -0.5.
        var middleY = (verticalCubeCount - 1) / 2f;

        for (int rowIndex = 0; rowIndex < shape.Length; rowIndex++) {
            var row = shape[rowIndex];
            var horizontalCubeCount = row.Length;
            // Columns are centred per row: for ShapeT's 3 columns middleX is -1, so cells land at
            // x -1, 0 and 1.
            var middleX = (horizontalCubeCount - 1) / -2f;

            for (int columnIndex = 0; columnIndex < row.Length; columnIndex++) {
                if (!row[columnIndex]) continue;

                var blockCube = new GameObject($"x{columnIndex}:y{rowIndex}");
                var renderer = blockCube.AddComponent<SpriteRenderer>();
                renderer.sprite = sprite;
                blockCube.layer = Shape.CubeLayer;

                UnityEngine.Object.DestroyImmediate(blockCube.GetComponent<BoxCollider>());
                var boxCollider = blockCube.AddComponent<BoxCollider2D>();
                blockCube.AddComponent<BlockStepController>();

                var gutter = 0.25f;
                // A 0.5 box with a 0.25 edge radius spans one full unit with rounded corners.
                boxCollider.size = Vector2.one * (1 - gutter * 2);
                boxCollider.edgeRadius = gutter;

                blockCube.transform.SetParent(block.transform);
                blockCube.transform.localPosition = new Vector2(middleX + columnIndex, middleY - rowIndex);
            }
        }

        var rigidBody = block.AddComponent<Rigidbody2D>();
        rigidBody.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        rigidBody.sharedMaterial = Shape.physicsMaterial;
        rigidBody.mass = 0f;
        // Rotation is frozen so blocks stay upright, and only the player's Q and E turns change
        // it.
        rigidBody.freezeRotation = true;

        block.AddComponent<BlockPhysicsBehaviour>();

        return block;
    }
}
