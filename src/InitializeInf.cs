/*
 * Bundles position, depth, shadow, opacity, blur, picking, bump and texture settings for one scene
 * object. CreateObjectInf sets most fields in one call. It does not set Scale, Angle,
 * ShadowDarkness or the two texture file names, which keep their defaults (zero or null) unless
 * assigned directly.
 */
using System;
using System.Windows.Forms;

namespace LittleBigTable
{
    // 위치 정보를 묶어준다.
    public class InitializeInf
    {
        public SlimDX.Vector2 Scale;
        public SlimDX.Vector2 Position;
        public float Angle;

        public SlimDX.Vector3 ShadowPosition;
        public float ObjectDepth;
        public float ShadowDepth;

        public float Alpha;
        public float BlurExtended;

        public int Index;
        public bool Pickable;

        public float BumpDensity;
        // 텍스쳐의 진하기를 설정해 준다.
        public float Density;
        // 그림자의 진하기를 설정해 준다.
        public float ShadowDarkness;

        public SlimDX.Vector2 TextLocalPosition;

        public string colorTextureFileName;
        public string normalTextureFileName;

        /// <summary>
        /// Several neighbouring parameters are floats, so passing them in the wrong order still
        /// compiles.
        /// </summary>
        public void CreateObjectInf(SlimDX.Vector2 position, SlimDX.Vector3 shadowPosition, float objectDepth, float shadowDepth,
        float alpha, float blurExtended, int index, bool pickable, float bumpDensity, float density, SlimDX.Vector2 textLocalPosition)
        {
            this.Position = position;
            this.ShadowPosition = shadowPosition;
            this.ObjectDepth = objectDepth;
            this.ShadowDepth = shadowDepth;
            this.Alpha = alpha;
            this.BlurExtended = blurExtended;
            this.Index = index;
            this.Pickable = pickable;
            this.BumpDensity = bumpDensity;
            this.Density = density;
            this.TextLocalPosition = textLocalPosition;
        }

    }
}
