/*
 * Owns one compiled effect file and its input layout, and drives every draw through it. For each
 * object, a Set method writes the world matrix and shape parameters into effect variables, applies
 * the chosen pass and remembers it in currentPass. Render then writes the camera and lighting
 * variables, applies currentPass again and issues DrawIndexed on whatever geometry is bound to the
 * immediate context. CompileShader must run first, since every other method uses effect.
 * SetTextures loads two textures from files and binds them to the effect's texture variables.
 */
using System;
using SlimDX;
using SlimDX.D3DCompiler;
using SlimDX.Direct3D11;
using DXGI = SlimDX.DXGI;
using Device = SlimDX.Direct3D11.Device;
using Resource = SlimDX.Direct3D11.Resource;
using Buffer = SlimDX.Direct3D11.Buffer;

namespace LittleBigTable
{
    public class Shader
    {
        /// <summary>
        /// Owned by this class. SetTextures disposes both views and their textures before loading
        /// new ones.
        /// </summary>
        private ShaderResourceView colorTextureRV;
        private ShaderResourceView normalTextureRV;

        /// <summary>
        /// Created by CompileShader and null before it runs.
        /// </summary>
        private Effect effect;
        private InputLayout layout;

        /// <summary>
        /// Records the shape kind of the last Set call. Set3DModel and SetIrregularScreen leave it
        /// unchanged, and SetRectangleShadow records RECTANGLE.
        /// </summary>
        private ShapeType type;
        /// <summary>
        /// The pass chosen by the last Set call. Render applies it again, so Render must follow a
        /// Set call.
        /// </summary>
        private EffectPass currentPass;
        public void CompileShader(Device device, string shaderFileName, string profile)
        {
            // The bytecode is only needed to build the Effect, so the using block disposes it
            // afterwards.
            using (ShaderBytecode code = ShaderBytecode.CompileFromFile(shaderFileName, profile, ShaderFlags.OptimizationLevel3, EffectFlags.None))
            {
                effect = new Effect(device, code);
            }

            EffectTechnique technique;
            EffectPass pass = null;

            // Use technique to get stride, offset
            effect.GetTechniqueByName("Render").GetPassByName("drawRectangle").Apply(device.ImmediateContext);

            technique = effect.GetTechniqueByName("Render");
            pass = technique.GetPassByName("drawRectangle");
            // input layout befor setting
            layout = new InputLayout(device,
                 pass.Description.Signature, new[] {
                        new InputElement("POSITION", 0, DXGI.Format.R32G32B32_Float, 0, 0),
                        new InputElement("TEXCOORD", 0, DXGI.Format.R32G32_Float, 12, 0),
                        new InputElement("NORMAL", 0, DXGI.Format.R32G32B32_Float, 20, 0),
                        new InputElement("TANGENT", 0, DXGI.Format.R32G32B32_Float, 32, 0),
                        new InputElement("BINORMAL", 0, DXGI.Format.R32G32B32_Float, 44, 0) });
            // Set once on the immediate context, so every pass drawn later reads vertices through
            // this layout.
            device.ImmediateContext.InputAssembler.InputLayout = layout;
        }

        public Effect GetEffect()
        {
            return effect;
        }
        public InputLayout GetLayout()
        {
            return layout;
        }

        public bool SetTextures(Device device, string colorTextureFileName, string normalTextureFileName)
        {
            // A non-null color view means a previous call loaded both textures, so both views and
            // both underlying textures are released before reloading.
            if (colorTextureRV != null)
            {
                colorTextureRV.Resource.Dispose();
                colorTextureRV.Dispose();
                normalTextureRV.Resource.Dispose();
                normalTextureRV.Dispose();
            }
            // Create Shader Resource for color texture
            colorTextureRV = new ShaderResourceView(device, Texture2D.FromFile(device, colorTextureFileName));
            effect.GetVariableByName("colorTexture").AsResource().SetResource(colorTextureRV);

            //Create Shader Resource for normal texture
            normalTextureRV = new ShaderResourceView(device, Texture2D.FromFile(device, normalTextureFileName));
            effect.GetVariableByName("normalTexture").AsResource().SetResource(normalTextureRV);

            return true;
        }

        /// <summary>
        /// Positions a circle of the given radius. It is scaled equally on X and Y, flattened to
        /// 0.01 on Z, rotated about Z by angle and translated to position. The circle pass also
        /// gets radius and centerPosition.
        /// </summary>
        public void SetCircle(Device device, float radius, Vector3 position, float angle, float alpha, float bumpDensity)
        {
            type = ShapeType.CIRCLE;
            Vector2 scale = new Vector2(radius, radius);

            // Each object should have own transform matrix
            Quaternion center = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
            Quaternion rotate = Quaternion.RotationAxis(new Vector3(0.0f, 0.0f, 1.0f), angle);
            // With scaling and rotation centers at the origin, the matrix applies scale, then
            // rotation, then translation.
            Matrix worldMatrix = Matrix.Transformation(new Vector3(0, 0, 0), center, new Vector3(scale, 0.01f), new Vector3(0, 0, 0), rotate, position);

            // Set values used by shader
            effect.GetVariableByName("scale").AsVector().Set(scale);
            effect.GetVariableByName("radius").AsScalar().Set(radius);
            effect.GetVariableByName("worldMatrix").AsMatrix().SetMatrix(worldMatrix);
            effect.GetVariableByName("centerPosition").AsVector().Set(new Vector4(position.X, position.Y, position.Z, 1.0f));
            effect.GetVariableByName("alpha").AsScalar().Set(alpha);
            effect.GetVariableByName("bumpDensity").AsScalar().Set(bumpDensity);

            (currentPass = effect.GetTechniqueByName("Render").GetPassByName("drawCircle")).Apply(device.ImmediateContext);
        }
        /// <summary>
        /// Like SetCircle, but with independent width and height and without radius or
        /// centerPosition, feeding the drawRectangle pass.
        /// </summary>
        public void SetRectangle(Device device, float width, float height, Vector3 position, float angle, float alpha, float bumpDensity)
        {
            type = ShapeType.RECTANGLE;
            Vector2 scale = new Vector2(width, height);

            // Each object should have own transform matrix
            Quaternion center = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
            Quaternion rotate = Quaternion.RotationAxis(new Vector3(0.0f, 0.0f, 1.0f), angle);
            Matrix worldMatrix = Matrix.Transformation(new Vector3(0, 0, 0), center, new Vector3(scale, 0.01f), new Vector3(0, 0, 0), rotate, position);

            // Set values used by shader
            effect.GetVariableByName("scale").AsVector().Set(scale);
            effect.GetVariableByName("worldMatrix").AsMatrix().SetMatrix(worldMatrix);
            effect.GetVariableByName("alpha").AsScalar().Set(alpha);
            effect.GetVariableByName("bumpDensity").AsScalar().Set(bumpDensity);

            (currentPass = effect.GetTechniqueByName("Render").GetPassByName("drawRectangle")).Apply(device.ImmediateContext);
        }

        /// <summary>
        /// Takes a full 3D scale and an arbitrary orientation instead of a Z angle. bumpDensity is
        /// fixed at 0.1, and the rectangle pass is reused.
        /// </summary>
        public void Set3DModel(Device device, Vector3 position, Vector3 scale, Quaternion quaternion, float alpha)
        {
            // Each object should have own transform matrix
            Quaternion center = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
            Matrix worldMatrix = Matrix.Transformation(new Vector3(0, 0, 0), center, scale, new Vector3(0, 0, 0), quaternion, position);

            // Set values used by shader
            effect.GetVariableByName("scale").AsVector().Set(scale);
            effect.GetVariableByName("worldMatrix").AsMatrix().SetMatrix(worldMatrix);
            effect.GetVariableByName("alpha").AsScalar().Set(alpha);
            effect.GetVariableByName("bumpDensity").AsScalar().Set(0.1f);

            (currentPass = effect.GetTechniqueByName("Render").GetPassByName("drawRectangle")).Apply(device.ImmediateContext);
        }

        /// <summary>
        /// Same transform and variables as SetRectangle, but drawn with the drawIrregularShape
        /// pass.
        /// </summary>
        public void SetIrregular(Device device, float width, float height, Vector3 position, float angle, float alpha, float bumpDensity)
        {
            type = ShapeType.IRREGULAR;
            Vector2 scale = new Vector2(width, height);

            // Each object should have own transform matrix
            Quaternion center = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
            Quaternion rotate = Quaternion.RotationAxis(new Vector3(0.0f, 0.0f, 1.0f), angle);
            Matrix worldMatrix = Matrix.Transformation(new Vector3(0, 0, 0), center, new Vector3(scale, 0.01f), new Vector3(0, 0, 0), rotate, position);

            // Set values used by shader
            effect.GetVariableByName("scale").AsVector().Set(scale);
            effect.GetVariableByName("worldMatrix").AsMatrix().SetMatrix(worldMatrix);
            effect.GetVariableByName("alpha").AsScalar().Set(alpha);
            effect.GetVariableByName("bumpDensity").AsScalar().Set(bumpDensity);

            (currentPass = effect.GetTechniqueByName("Render").GetPassByName("drawIrregularShape")).Apply(device.ImmediateContext);
        }
        /// <summary>
        /// Same as SetIrregular except for the drawIrregularShapeScreen pass, and it does not
        /// update type.
        /// </summary>
        public void SetIrregularScreen(Device device, float width, float height, Vector3 position, float angle, float alpha, float bumpDensity)
        {
            Vector2 scale = new Vector2(width, height);

            // Each object should have own transform matrix
            Quaternion center = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
            Quaternion rotate = Quaternion.RotationAxis(new Vector3(0.0f, 0.0f, 1.0f), angle);
            Matrix worldMatrix = Matrix.Transformation(new Vector3(0, 0, 0), center, new Vector3(scale, 0.01f), new Vector3(0, 0, 0), rotate, position);

            // Set values used by shader
            effect.GetVariableByName("scale").AsVector().Set(scale);
            effect.GetVariableByName("worldMatrix").AsMatrix().SetMatrix(worldMatrix);
            effect.GetVariableByName("alpha").AsScalar().Set(alpha);
            effect.GetVariableByName("bumpDensity").AsScalar().Set(bumpDensity);

            (currentPass = effect.GetTechniqueByName("Render").GetPassByName("drawIrregularShapeScreen")).Apply(device.ImmediateContext);
        }
        /// <summary>
        /// Shadow counterpart of SetCircle in the RenderShadow technique. blurExtended and
        /// shadowDarkness replace alpha and bumpDensity.
        /// </summary>
        public void SetCircleShadow(Device device, float radius, Vector3 position, float angle, float blurExtended, float shadowDarkness)
        {
            type = ShapeType.CIRCLESHADOW;

            Vector2 scale = new Vector2(radius, radius);

            // Each object should have own transform matrix
            Quaternion center = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
            Quaternion rotate = Quaternion.RotationAxis(new Vector3(0.0f, 0.0f, 1.0f), angle);
            Matrix worldMatrix = Matrix.Transformation(new Vector3(0, 0, 0), center, new Vector3(scale, 0.01f), new Vector3(0, 0, 0), rotate, position);

            // Set values that is used by shader
            effect.GetVariableByName("scale").AsVector().Set(scale);
            effect.GetVariableByName("radius").AsScalar().Set(radius);
            effect.GetVariableByName("worldMatrix").AsMatrix().SetMatrix(worldMatrix);
            effect.GetVariableByName("centerPosition").AsVector().Set(new Vector4(position.X, position.Y, position.Z, 1.0f));
            effect.GetVariableByName("blurExtended").AsScalar().Set(blurExtended);
            effect.GetVariableByName("shadowDarkness").AsScalar().Set(shadowDarkness);

            (currentPass = effect.GetTechniqueByName("RenderShadow").GetPassByName("drawCircleShadow")).Apply(device.ImmediateContext);
        }
        /// <summary>
        /// Shadow counterpart of SetRectangle using the drawRectangleShadow pass.
        /// </summary>
        public void SetRectangleShadow(Device device, float width, float height, Vector3 position, float angle, float blurExtended, float shadowDarkness)
        {
            type = ShapeType.RECTANGLE;
            Vector2 scale = new Vector2(width, height);

            // Each object should have own transform matrix
            Quaternion center = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
            Quaternion rotate = Quaternion.RotationAxis(new Vector3(0.0f, 0.0f, 1.0f), angle);
            Matrix worldMatrix = Matrix.Transformation(new Vector3(0, 0, 0), center, new Vector3(scale, 0.01f), new Vector3(0, 0, 0), rotate, position);

            // Set values used by shader
            effect.GetVariableByName("scale").AsVector().Set(scale);
            effect.GetVariableByName("worldMatrix").AsMatrix().SetMatrix(worldMatrix);
            effect.GetVariableByName("blurExtended").AsScalar().Set(blurExtended);
            effect.GetVariableByName("shadowDarkness").AsScalar().Set(shadowDarkness);

            (currentPass = effect.GetTechniqueByName("RenderShadow").GetPassByName("drawRectangleShadow")).Apply(device.ImmediateContext);
        }
        /// <summary>
        /// Shadow counterpart of SetIrregular using the drawIrregularShadow pass.
        /// </summary>
        public void SetIrregularShadow(Device device, float width, float height, Vector3 position, float angle, float blurExtended, float shadowDarkness)
        {
            type = ShapeType.IRREGULAR;
            Vector2 scale = new Vector2(width, height);

            // Each object should have own transform matrix
            Quaternion center = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
            Quaternion rotate = Quaternion.RotationAxis(new Vector3(0.0f, 0.0f, 1.0f), angle);
            Matrix worldMatrix = Matrix.Transformation(new Vector3(0, 0, 0), center, new Vector3(scale, 0.01f), new Vector3(0, 0, 0), rotate, position);

            // Set values used by shader
            effect.GetVariableByName("scale").AsVector().Set(scale);
            effect.GetVariableByName("worldMatrix").AsMatrix().SetMatrix(worldMatrix);
            effect.GetVariableByName("blurExtended").AsScalar().Set(blurExtended);
            effect.GetVariableByName("shadowDarkness").AsScalar().Set(shadowDarkness);

            (currentPass = effect.GetTechniqueByName("RenderShadow").GetPassByName("drawIrregularShadow")).Apply(device.ImmediateContext);
        }

        public void InitializeInputLayout()
        {
        }

        /// <summary>
        /// verticeNum is the index count to draw, for example 6 for the quad that
        /// Object.InitializeGeometry binds.
        /// </summary>
        public void Render(Device device, Lighting lighting, Camera camera, int verticeNum)
        {
            Matrix view = Matrix.LookAtLH(camera.GetPosition(), camera.GetLookAt(), camera.GetUpAxis());
            Matrix projection = Matrix.PerspectiveFovLH(0.8f, (float)(camera.GetWidth() / camera.GetHeight()), 0.1f, 1000.0f);

            // Set values used by shader
            effect.GetVariableByName("viewMatrix").AsMatrix().SetMatrix(camera.GetViewMatrix());
            effect.GetVariableByName("projectionMatrix").AsMatrix().SetMatrix(camera.GetProjectionMatrix());
            effect.GetVariableByName("ambiValue").AsScalar().Set(lighting.GetAmbientValue());
            effect.GetVariableByName("spotIntensy").AsScalar().Set(lighting.GetSpotIntensy());
            // w = 1 marks the light as a point position rather than a direction.
            effect.GetVariableByName("lightPosition").AsVector().Set(new Vector4(lighting.GetLightPosition(), 1.0f));

            // Calculate ProjMatrix for light source
            Matrix shadowViewMatrix;

            // The light's view looks from the light position toward the world origin with +Y up.
            Vector3 eye = lighting.GetLightPosition();  // POSITION of Light
            Vector3 center = new Vector3(0.0f, 0.0f, 0.0f);            // LOOKAT for Light
            Vector3 up = new Vector3(0.0f, 1.0f, 0.0f);     // UPVECTOR

            Matrix.LookAtLH(ref eye, ref center, ref up, out shadowViewMatrix);

            // The light view is combined with the camera's projection to form lightViewProj.
            Matrix lightViewProj = shadowViewMatrix * camera.GetProjectionMatrix();

            effect.GetVariableByName("lightViewProj").AsMatrix().SetMatrix(lightViewProj);
            // Effect variable changes reach the GPU only when a pass is applied. Without this
            // call, the camera and lighting values set above would not take effect for this draw.
            currentPass.Apply(device.ImmediateContext);

            // Draws with start index 0 and base vertex 0, using the topology and buffers currently
            // bound to the immediate context.
            device.ImmediateContext.DrawIndexed(verticeNum, 0, 0);
        }
    }
}
