/*
 * Builds a textured circle that can be dropped into the physics world and drawn with a
 * light-projected shadow. InitializeParameters copies the settings, loads textures, builds
 * geometry and, by default, creates a dynamic physics body. Each Render call reads the body's
 * position and angle and writes them back into ObjInf. It then draws the shadow, enlarged and
 * moved away from the light, and then the circle itself. Explosion is meant to be called
 * repeatedly: it grows the circle first, then fades it out.
 */
using System;
using SlimDX;
using SlimDX.Direct3D11;
using SlimDX.D3DCompiler;
using WindowsFormsApplication1;
using FarseerPhysics.Dynamics;
using SlimDX.DXGI;
using Device = SlimDX.Direct3D11.Device;
using Resource = SlimDX.Direct3D10.Resource;
using Texture2D = SlimDX.Direct3D10.Texture2D;
using Texture2DDescription = SlimDX.Direct3D11.Texture2DDescription;
namespace LittleBigTable{
    public class CircleObject:Object
    {
        /// <summary>
        /// Read by Render on every frame, so growth from Explosion shows up on the next draw.
        /// </summary>
        public float Radius;
        public void InitializeParameters(Device device, Shader shader, World world, InitializeInf objInf, float radius, TextureManager textureMgr)
        {
            //初始化参数
            ObjInf = new InitializeInf();
            // Fills a fresh InitializeInf instead of keeping the caller's instance, so later
            // position and angle writes in Render land only in this object's own copy.
            ObjInf.CreateObjectInf(objInf.Position, objInf.ShadowPosition, objInf.ObjectDepth, objInf.ShadowDepth, objInf.Alpha, objInf.BlurExtended, objInf.Index, objInf.Pickable,objInf.BumpDensity, objInf.Density,objInf.TextLocalPosition);
            ObjInf.colorTextureFileName = objInf.colorTextureFileName;
            ObjInf.normalTextureFileName = objInf.normalTextureFileName;
            ObjInf.ShadowDarkness = objInf.ShadowDarkness;
            Radius = radius;
            ObjInf.Scale = new Vector2(radius, radius);
            SetTextures(device, shader, objInf.colorTextureFileName, objInf.normalTextureFileName, textureMgr);
            InitializeGeometry(device); //初始化标准顶点和坐标
            // Body creation reads ObjInf.Position and ObjInf.Density, so it must come after ObjInf
            // is filled in above.
            if (IsPhysics)
            {
                InitializePhysicsBody(world);
            }
            
        }
        
        public CircleObject()
        {
            // Physics is on by default, so InitializeParameters creates a body unless IsPhysics is
            // cleared before that call.
            IsPhysics = true;
            IsDisposed = false;
            TotalHitBurden = 3000;
            IsDrawShadow = true;
        }
        private void InitializePhysicsBody(World world)
        {
            //对应的物理引擎中的body
            Body = FarseerPhysics.Factories.BodyFactory.CreateCircle(world,Radius, ObjInf.Density);
            Body.Position = new Microsoft.Xna.Framework.Vector2(ObjInf.Position.X, ObjInf.Position.Y);
            IsPhysics = true;
            // A dynamic body, so the world moves it, and Render picks up that motion each frame.
            Body.IsStatic = false;
            Body.Enabled = true;
            Body.LinearDamping = 0.2f;
            Body.AngularDamping = 0.2f;
            Body.Friction = 0.2f;
            Body.Restitution = 0.2f; //反弹
            // Called last, after Body has been assigned.
            initializeMouseJoint(world);
        }
        private void InitializeRenderBody(Device device)
        {
            InitializeGeometry(device); //初始化标准顶点和坐标
        }
        public override void Render(Shader shader, Device device, Lighting lighting, Camera camera,float castBoardZ)
        {
            float delta = Math.Abs(castBoardZ - ObjInf.ObjectDepth);
            float cScreen = Math.Abs(lighting.GetLightPosition().Z - castBoardZ);
            float cDead = Math.Abs(lighting.GetLightPosition().Z- ObjInf.ObjectDepth);
            float lightDis = (lighting.GetLightPosition() - GetPosition()).Length();
            // Scales the shadow by how far the object sits from the cast board relative to the
            // light. Example: light Z 10, board Z 0, object depth 5 gives delta 5, cScreen 10 and
            // ratio 0.5.
            float ratio = Math.Abs(cScreen-delta)/cScreen;
            float pjx,pjy;
            Vector3 worldPosition;
            Vector3 actualShadowPosition;
            if (IsPhysics)
            {
                // Projects the centre from the light through the object onto the board. With ratio
                // 0.5, body X 1 and light X 0, pjx = 1/0.5 + 0·(1−2) = 2.
                pjx = Body.Position.X/ratio+ lighting.GetLightPosition().X *(1-(1/ratio));
                pjy = Body.Position.Y / ratio + lighting.GetLightPosition().Y * (1-(1/ratio));
                worldPosition = new Vector3(Body.Position.X, Body.Position.Y, ObjInf.ObjectDepth);
                // The extra 0.1 in depth places the shadow quad just behind the object.
                actualShadowPosition = new Vector3(pjx,pjy, ObjInf.ObjectDepth+0.1f);
            }
            else
            {
                pjx = ObjInf.Position.X/ratio + lighting.GetLightPosition().X * (1 - (1 / ratio));
                pjy = ObjInf.Position.Y / ratio + lighting.GetLightPosition().Y * (1 - (1/ratio));
                worldPosition = new Vector3(ObjInf.Position.X,ObjInf.Position.Y,ObjInf.ObjectDepth);
                actualShadowPosition = new Vector3(pjx, pjy, ObjInf.ObjectDepth + 0.1f);
            }

            FarseerPhysics.Common.Transform trans = new FarseerPhysics.Common.Transform();
            float angle;

            if (IsPhysics)
            {
                Body.GetTransform(ref trans);
                angle = trans.Angle;
                // Keeps ObjInf in step with the simulation, so code that reads ObjInf sees the
                // body's current pose.
                ObjInf.Position = new Vector2(Body.Position.X, Body.Position.Y); //位置替换
                ObjInf.Angle = Body.Rotation;
            }
            else
            {
                angle = ObjInf.Angle;
            }

            // Textures are bound once and serve both the shadow pass and the object pass below.
            shader.GetEffect().GetVariableByName("colorTexture").AsResource().SetResource(colorTextureRV);
            shader.GetEffect().GetVariableByName("normalTexture").AsResource().SetResource(normalTextureRV);
            //阴影开启
            if (IsDrawShadow)
            {
                // Dividing by ratio enlarges the shadow in the same proportion as its offset. With
                // ratio 0.5 the shadow radius is twice Radius.
                shader.SetCircleShadow(device, Radius/ratio, actualShadowPosition, angle, ObjInf.BlurExtended,ObjInf.ShadowDarkness);
                //渲染部分
                shader.Render(device, lighting, camera,6); //渲染图元
            }
            //图元部分
            shader.SetCircle(device, Radius, worldPosition, angle, ObjInf.Alpha , ObjInf.BumpDensity);
            //渲染部分
            shader.Render(device, lighting, camera, 6); //渲染图元
            
        }
        public void Dispose()
        {
            
        }
        public void Explosion(float maxRadius, float expandRate, float disappearRate)
        {
            // Takes the object out of the simulation and out of picking on every call, even while
            // it is still growing.
            Body.Enabled=false;
            SetPickable(false);
            // Growth phase: Radius rises by expandRate per call until it reaches maxRadius. Fading
            // only starts on later calls.
            if (Radius < maxRadius)
            {
                Radius += expandRate;
                return;
            }
            // Each value keeps dropping by disappearRate until it is zero or below. The last step
            // can overshoot past zero.
            if (ObjInf.Alpha > 0)
            {
                ObjInf.Alpha -= disappearRate;
            }
            if (ObjInf.ShadowDarkness > 0)
            {
                ObjInf.ShadowDarkness -= disappearRate;
            }
        }
    }
}
