/*
 * Draws one string with DirectWrite, either anchored to a 3D world point projected through the
 * camera or at a fixed screen position. InitializeText must run before drawText, because it
 * creates the text format and brush that drawText uses. Each ApplyEffect call steps the opacity by
 * FadeRate for the effect chosen through TriggerEffect, and drawText copies that opacity into the
 * brush. Alpha starts at 0, so the string is invisible until an effect or a caller raises it.
 */
using SlimDX;
using SlimDX.DirectWrite;
using SlimDX.Direct2D;

namespace LittleBigTable
{
    public class Text
    {
        public string Context;
        private SolidColorBrush brushColor;
        protected TextFormat textFormat;
        private string Style;
        /// <summary>
        /// Smoothed offset of the text from the screen centre in pixels. It is carried between
        /// drawText calls and starts at 0.
        /// </summary>
        private int transformedX, transformedY;
        private int Size;
        public Vector3 worldPosition;
        public Vector3 Color;

        private TextEffect Effect;
        /// <summary>
        /// True while FADE_IN_OUT is still rising. It returns to true only in the NONE case or when
        /// a fade-in-out finishes, so triggering FADE_IN_OUT during an earlier one's falling phase
        /// keeps falling.
        /// </summary>
        private bool UpAlpha;
        private float FadeRate;
        private float alpha;
        public float Alpha
        {
            get { return alpha; }
            set { alpha = value; }
        }

        private bool isCreated;

        public bool IsCreated
        {
            get { return isCreated; }
            set { isCreated = value; }
        }
        private Vector2 screenPosition;

        public Vector2 ScreenPosition
        {
            get { return screenPosition; }
            set { screenPosition = value; }
        }

        private bool isWorldDraw;

        public bool IsWorldDraw
        {
            get { return isWorldDraw; }
            set { isWorldDraw = value; }
        }

        public Text(string context, string style, int size, Vector3 color)
        {
            IsWorldDraw = true;
            IsCreated = true;
            worldPosition = new Vector3();
            this.Context = context;
            this.Style = style;
            this.Size = size;
            this.Color = color;

            Effect = TextEffect.NONE;
            UpAlpha = true;
            FadeRate = 0.0f;

        }

        public void TriggerEffect(TextEffect effect, float fadeRate)
        {
            Effect = effect;
            FadeRate = fadeRate;
        }

        /// <summary>
        /// Takes one step per call. With a FadeRate of zero or less, the fades never reach their
        /// end and Effect never returns to NONE.
        /// </summary>
        public void ApplyEffect()
        {
            switch (Effect)
            {
                case TextEffect.NONE:
                    UpAlpha = true;
                    break;
                case TextEffect.FADE_IN:
                    // The rise can overshoot: from 0.85 with FadeRate 0.1, Alpha becomes 0.95
                    // before the next call ends the effect.
                    if (Alpha < 0.9f)
                    {
                        Alpha += FadeRate;
                    }
                    else
                    {
                        Effect = TextEffect.NONE;
                    }
                    break;
                case TextEffect.FADE_OUT:
                    if (Alpha > 0.0f)
                    {
                        Alpha = System.Math.Max(0.0f, Alpha - FadeRate);
                    }
                    else
                    {
                        Effect = TextEffect.NONE;
                    }
                    break;
                case TextEffect.FADE_IN_OUT:
                    if (UpAlpha)
                    {
                        if (Alpha < 0.9f)
                        {
                            Alpha += FadeRate;
                        }
                        else
                        {
                            UpAlpha = false;
                        }
                    }
                    // Not an else, so on the call that turns UpAlpha off, the fall begins at once.
                    // With FadeRate 0.25, Alpha goes 0.25, 0.5, 0.75, 1.0, then 0.75 on the same
                    // call that stops the rise, down to 0. One more call then ends the effect.
                    if (!UpAlpha)
                    {
                        if (Alpha > 0.0f)
                        {
                            Alpha = System.Math.Max(0.0f, Alpha - FadeRate);
                        }
                        else
                        {
                            UpAlpha = true;
                            Effect = TextEffect.NONE;
                        }
                    }
                    break;
            }

        }


        public void SetPosition(Vector3 position)
        {
            worldPosition = position;
        }

        /// <summary>
        /// 문자열 출력에 필요한 글꼴과 브러시를 만든다.
        /// </summary>
        public void InitializeText(RenderTarget dwRenderTarget,
                                        SlimDX.DirectWrite.Factory dwFactory)
        {
            textFormat = new TextFormat(
                dwFactory,
                Style,
                FontWeight.Normal,
                SlimDX.DirectWrite.FontStyle.Normal,
                FontStretch.Medium,
                Size,
                "en-US"
                );

            textFormat.TextAlignment = TextAlignment.Center;

            textFormat.ParagraphAlignment = ParagraphAlignment.Center;

            // SlimDX Color4 takes alpha first, so Color's X, Y and Z are red, green and blue. The
            // alpha of 1 is replaced on each draw by brushColor.Opacity.
            brushColor = new SolidColorBrush(
                dwRenderTarget,
                new Color4(1.0f, Color.X, Color.Y, Color.Z)  // 색상
                );
        }

        /// <summary>
        /// Switches to fixed placement for later draws. Nothing in this class switches back, apart
        /// from setting IsWorldDraw.
        /// </summary>
        public void DrawScreenPosition(Vector2 screenPosition)
        {
            ScreenPosition = screenPosition;
            IsWorldDraw = false;
        }

        public void drawText(Camera camera, RenderTarget dwRenderTarget)
        {

            /////update 된 카메라 position을 설정
            Matrix VP;
            // Row-vector convention: a point times View times Projection gives clip space, which
            // is why the dot products below use the columns of VP.
            VP = (camera.GetViewMatrix()) * (camera.GetProjectionMatrix());

            Vector3 TransformedPosition;
            float tx, ty, tz, w;


            //world좌표를 -1 ~ 1사이의 2차원 평면으로 변환해준다.
            tx = worldPosition.X * VP.get_Columns(0).X
                + worldPosition.Y * VP.get_Columns(0).Y
                + worldPosition.Z * VP.get_Columns(0).Z
                + VP.get_Columns(0).W;
            ty = worldPosition.X * VP.get_Columns(1).X
                + worldPosition.Y * VP.get_Columns(1).Y
                + worldPosition.Z * VP.get_Columns(1).Z
                + VP.get_Columns(1).W;
            tz = worldPosition.X * VP.get_Columns(2).X
                + worldPosition.Y * VP.get_Columns(2).Y
                + worldPosition.Z * VP.get_Columns(2).Z
                + VP.get_Columns(2).W;
            w = worldPosition.X * VP.get_Columns(3).X
                + worldPosition.Y * VP.get_Columns(3).Y
                + worldPosition.Z * VP.get_Columns(3).Z
                + VP.get_Columns(3).W;

            // Perspective divide to the -1..1 range. Y is negated because screen Y grows downward.
            TransformedPosition.X = tx / w;
            TransformedPosition.Y = -ty / w;

            //다시 0 ~ 화면폭 으로
            TransformedPosition.X = TransformedPosition.X / 2f + 0.5f;
            TransformedPosition.Y = TransformedPosition.Y / 2f + 0.5f;

            Vector2 screenPos;

            // For example, a normalised X of 0 becomes 0.5, which at width 800 is pixel 400, the
            // centre.
            screenPos.X = TransformedPosition.X * camera.GetWidth();
            screenPos.Y = TransformedPosition.Y * camera.GetHeight();

            brushColor.Opacity = Alpha;

            // The target becomes an offset from the screen centre because the draw rectangle
            // covers the whole screen and the text is centred in it. The offset then moves halfway
            // from its previous value: from 0 towards 200 it goes 100, 150, 175 and so on. The int
            // cast truncates, so it settles at 199. This runs even when the text is drawn at a
            // fixed position.
            float transformedOtherX = transformedX * 0.5f + (screenPos.X - camera.GetWidth() / 2) * 0.5f;
            float transformedOtherY = transformedY * 0.5f + (screenPos.Y - camera.GetHeight() / 2) * 0.5f;

            transformedX = (int)transformedOtherX;
            transformedY = (int)transformedOtherY;

            if (IsWorldDraw)
            {
                dwRenderTarget.DrawText(Context, textFormat,
                        new System.Drawing.Rectangle(transformedX,
                        transformedY,
                        camera.GetWidth(),
                        camera.GetHeight()),
                        brushColor); // 3D평면에서 UI text위치를 screen 상에 적당한 곳에 배치.
            }
            else
            {
                // The rectangle starts at ScreenPosition, is screen-sized and uses centred
                // alignment. So the text appears centred at ScreenPosition plus half the screen
                // size, not at ScreenPosition itself.
                dwRenderTarget.DrawText(Context, textFormat,
                    new System.Drawing.Rectangle((int)ScreenPosition.X,
                        (int)ScreenPosition.Y,
                        camera.GetWidth(),
                        camera.GetHeight()),
                        brushColor); // 3D평면에서 UI text위치를 screen 상에 적당한 곳에 배치.
            }
        }
    }
}
