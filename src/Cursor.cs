/*
 * Draws a sprite cursor, moves it with the mouse or the first gamepad, and turns its screen
 * position into a 3D picking ray. Update reads the mouse position and, while the window is active,
 * nudges it by the left stick or D-pad. It then clamps the point to the viewport and writes it
 * back to the mouse, so both inputs steer one point. Draw renders the texture there, and
 * CalculateCursorRay unprojects it with the caller's camera. LoadContent must run before Draw,
 * which uses the texture and SpriteBatch that LoadContent creates.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace Bedone3D
{
    /// <summary>
    /// 매우 단순하게 마우스 커서를 구현하는 클래스
    /// </summary>
    public class Cursor : DrawableGameComponent
    {
        #region Field Region
        /// <summary>
        /// Pixels per second at full tilt: at 0.02 s per frame the cursor moves 250 * 0.02 = 5
        /// pixels.
        /// </summary>
        private const float CursorSpeed = 250f;

        private SpriteBatch spriteBatch;

        private Texture2D cursorTexture;

        /// <summary>
        /// (0, 0) puts the texture's top-left corner on Position, so that pixel is the pointing
        /// spot.
        /// </summary>
        private Vector2 textureOrigin;

        private Vector2 position;
        #endregion

        #region Property Region
        public Vector2 Position
        {
            get { return position; }
        }
        #endregion

        #region Constructor Region
        public Cursor(Game game) : base(game)
        {}
        #endregion

        #region XNA Required Method Region
        /// <summary>
        /// 텍스쳐 로딩
        /// </summary>
        protected override void LoadContent()
        {
            cursorTexture = Game.Content.Load<Texture2D>("cursor1");

            textureOrigin = new Vector2(0, 0);
            
            spriteBatch = new SpriteBatch(GraphicsDevice);

            base.LoadContent();
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();

            spriteBatch.Draw(cursorTexture, Position, null, Color.White, 
                0.0f, textureOrigin, 1.0f, SpriteEffects.None, 0.0f);

            spriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// 커서의 현재 위치를 파악하여 게임 윈도우 안에 고정시킨다.
        /// </summary>
        /// <param name="gameTime">프레임 타이머</param>
        public override void Update(GameTime gameTime)
        {
            if (gameTime == null)
                throw new ArgumentNullException("gameTime");
            GamePadState currentGamePadState = GamePad.GetState(PlayerIndex.One);
            Vector2 direction = currentGamePadState.ThumbSticks.Left;
            // Stick Y is positive upward, while screen Y grows downward.
            direction.Y *= -1;
            // D-pad presses replace the stick value on their axis with a full unit step.
            if (currentGamePadState.DPad.Up == ButtonState.Pressed)
                direction.Y = -1;
            if (currentGamePadState.DPad.Down == ButtonState.Pressed)
                direction.Y = 1;
            if (currentGamePadState.DPad.Left == ButtonState.Pressed)
                direction.X = -1;
            if (currentGamePadState.DPad.Right == ButtonState.Pressed)
                direction.X = 1;

            // Normalizing keeps diagonal movement at the same speed. Only vectors longer than
            // one are shortened, so a slight tilt still moves the cursor slowly.
            if (direction.LengthSquared() > 1)
                direction.Normalize();

            MouseState currentState = Mouse.GetState();
            position.X = currentState.X;
            position.Y = currentState.Y;

            // While the window is inactive, the gamepad is ignored and the mouse is left where it
            // is.
            if (Game.IsActive)
            {
                Viewport viewport = GraphicsDevice.Viewport;
                if (viewport.X <= position.X && position.X <= viewport.X + viewport.Width
                    && viewport.Y <= position.Y && position.Y <= viewport.Y + viewport.Height)
                {
                    position += direction * CursorSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    position.X = MathHelper.Clamp(position.X, viewport.X, viewport.X + viewport.Width);
                    position.Y = MathHelper.Clamp(position.Y, viewport.Y, viewport.Y + viewport.Height);
                }
                else if (direction.LengthSquared() > 0)
                {
                    // A mouse outside the viewport jumps to the centre when the pad is pushed,
                    // e.g. to (400, 300) in an 800x600 viewport at the origin.
                    position.X = viewport.X + viewport.Width / 2;
                    position.Y = viewport.Y + viewport.Height / 2;
                }
                // Writing the position back lets the next Update's mouse read start from the point
                // the pad moved it to.
                Mouse.SetPosition((int)position.X, (int)position.Y);
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Unprojects the cursor at depth 0 (near plane) and depth 1 (far plane) and aims the ray
        /// from the near point through the far one. The identity world matrix gives world
        /// coordinates, and the normalized direction makes Intersects return distances in world
        /// units.
        /// </summary>
        public Ray CalculateCursorRay(Matrix projectionMatrix, Matrix viewMatrix)
        {
            Vector3 nearScreenPoint = new Vector3(Position, 0);
            Vector3 farScreenPoint = new Vector3(Position, 1);

            Vector3 nearWorldPoint, farWorldPoint;

            nearWorldPoint = GraphicsDevice.Viewport.Unproject(nearScreenPoint,
                projectionMatrix, viewMatrix, Matrix.Identity);
            farWorldPoint = GraphicsDevice.Viewport.Unproject(farScreenPoint,
                projectionMatrix, viewMatrix, Matrix.Identity);

            Vector3 direction = farWorldPoint - nearWorldPoint;
            direction.Normalize();

            return new Ray(nearWorldPoint, direction);
        }
        #endregion
    }
}
