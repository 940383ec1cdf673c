using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TalneTix.GameFramework;

namespace Demolition
{
	/// <summary>
	/// Intro story screen that fades four dialog images in one at a time over a background and then
	/// goes to the title screen, either after the last dialog or when skipped.
	/// </summary>
	public class StoryScreen : GameObject
	{
		public StoryScreen( ScreenManager screenManager ) : base( "StoryScreen" )
		{
			screenManager.Screens.Add( this );

			// Game Screen Component
			m_Screen = new GameScreenComponent();
			m_Screen.TransitionOnTime = 1.0f;
			m_Screen.TransitionOffTime = .5f;
			AddComponent( m_Screen );

			// Input Handler
			AddComponent( new InputHandlerComponent( HandleInput ) );

			// Update Handler
			AddComponent( new UpdateableComponent( OnUpdate ) );

			// background image
			ComponentWrapper<SpriteComponent> spriteWrapper = new ComponentWrapper<SpriteComponent>( this );
			spriteWrapper.Component.Position = new Vector2( 0.5f );
			spriteWrapper.Component.Size = new Vector2( 1.0f );
			spriteWrapper.Component.Texture = GetContentManager().Load<Texture2D>( "Content/Textures/StoryKitchenScene" );

			ButtonText hintText = new ButtonText( this );
			hintText.TextFont = GetContentManager().Load<SpriteFont>( "Content/Fonts/SmallFont" );
			hintText.SetNaturalSize();
			hintText.Position = new Vector2( .9f, .87f );
			hintText.HorizontalAlignment = TextHorizontalAlignment.Right;
			hintText.SetText( "{A} Next    {B} Skip" );


			// text dialogs
			m_DialogBase = new GameObject( "DialogBase", this );

			Viewport viewport = Game.GraphicsDevice.Viewport;
			Vector2 backgroundSize = new Vector2( viewport.Width, viewport.Height );
			// Box sizes and offsets are given in pixels and divided by the viewport size so they
			// end up as 0..1 screen fractions. For example, 416 px on a 1280-wide viewport comes
			// to 0.325.
			Vector2 dialogBoxOneSize = new Vector2( 416, 187 ) / backgroundSize;
			// The pixel offset is the box's top-left corner, and adding half the size turns it
			// into a center position.
			Vector2 dialogBoxOnePosition = new Vector2( 562, 46 ) / backgroundSize + dialogBoxOneSize / 2.0f;
			Vector2 dialogBoxTwoSize = new Vector2( 416, 171 ) / backgroundSize;
			Vector2 dialogBoxTwoPosition = new Vector2( 54, 55 ) / backgroundSize + dialogBoxTwoSize / 2.0f;

			// Line 1
			SpriteComponent dialogBoxItemOne = new SpriteComponent();
			// Every dialog starts fully transparent. OnUpdate fades in only the one whose child
			// index equals m_CurrentDialogIndex, so the order the components are added here sets
			// the story order.
			dialogBoxItemOne.Alpha = 0;
			dialogBoxItemOne.Position = dialogBoxOnePosition;
			dialogBoxItemOne.Size = dialogBoxOneSize;
			dialogBoxItemOne.Texture = GetContentManager().Load<Texture2D>( "Content/Textures/StoryDialog1" );
			m_DialogBase.AddComponent( dialogBoxItemOne );

			// Line 2
			SpriteComponent dialogBoxItemTwo = new SpriteComponent();
			dialogBoxItemTwo.Alpha = 0;
			dialogBoxItemTwo.Position = dialogBoxOnePosition;
			dialogBoxItemTwo.Size = dialogBoxOneSize;
			dialogBoxItemTwo.Texture = GetContentManager().Load<Texture2D>( "Content/Textures/StoryDialog2" );
			m_DialogBase.AddComponent( dialogBoxItemTwo );

			// Line 3
			SpriteComponent dialogBoxItemThree = new SpriteComponent();
			dialogBoxItemThree.Alpha = 0;
			// Only the third line uses the second box's position and size. All the others share
			// box one.
			dialogBoxItemThree.Position = dialogBoxTwoPosition;
			dialogBoxItemThree.Size = dialogBoxTwoSize;
			dialogBoxItemThree.Texture = GetContentManager().Load<Texture2D>( "Content/Textures/StoryDialog3" );
			m_DialogBase.AddComponent( dialogBoxItemThree );

			// Line 4
			SpriteComponent dialogBoxItemFour = new SpriteComponent();
			dialogBoxItemFour.Alpha = 0;
			dialogBoxItemFour.Position = dialogBoxOnePosition;
			dialogBoxItemFour.Size = dialogBoxOneSize;
			dialogBoxItemFour.Texture = GetContentManager().Load<Texture2D>( "Content/Textures/StoryDialog4" );
			m_DialogBase.AddComponent( dialogBoxItemFour );

			// Timer
			m_Timer = new EventTimer( this );

			// Setup screen so that it tells the screen manager to fade to black when gets on top or off top
			m_Screen.OnTransitionChanged = screenManager.FadeLayer.OnTransitionChanged;
		}

		private GameScreenComponent m_Screen;

		/// <summary>
		/// -2 means the intro transition is not done yet, -1 means waiting on the timer, and 0 and
		/// up is the index of the visible dialog. Values at or past the component count mean the
		/// story is finished.
		/// </summary>
		private int m_CurrentDialogIndex = -2;

		private GameObject m_DialogBase;

		private EventTimer m_Timer;

		private const float FADE_TIME = 0.2f;

		/// <summary>
		///  Update screen
		/// </summary>
		/// <param name="gameTime"></param>
		private void OnUpdate( GameTime gameTime )
		{
			// Skip if not done with transition
			if ( m_Screen.TransitionPosition < 0.95 )
			{
				return;
			}


			// Init certain things after transition
			if ( m_CurrentDialogIndex == -2 )
			{
				// This is set to -1 right away so the setup runs only once. During the 0.25 s
				// delay no dialog matches, so all of them stay hidden.
				m_CurrentDialogIndex = -1;
				m_Timer.At(
					0.25f,
					() => { m_CurrentDialogIndex = 0; }
				);
				m_Timer.Start();
				return;
			}


			// Update the dialogs fade in
			float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds / FADE_TIME;
			// Once the index has run past the last dialog the fades freeze, so the last dialog
			// stays visible while the screen transitions off.
			if ( m_CurrentDialogIndex < m_DialogBase.Components.Count )
			{
				for ( int i = 0; i < m_DialogBase.Components.Count; ++i )
				{
					// This assumes every child of m_DialogBase is a SpriteComponent, because a
					// different type would come back null here.
					SpriteComponent s = m_DialogBase.Components[i] as SpriteComponent;

					if ( i == m_CurrentDialogIndex )
					{
						s.Alpha = MathHelper.Clamp( s.Alpha + fadeSpeed, 0, 1 );
					}
					else
					{
						s.Alpha = MathHelper.Clamp( s.Alpha - fadeSpeed, 0, 1 );
					}
				}
			}



		}

		/// <summary>
		/// Handle Input
		/// </summary>
		/// <param name="inputContext">The InputContext.</param>
		private void HandleInput( InputContext inputContext )
		{
			// Ignore if not top
			if ( m_Screen.IsOnTop == false )
			{
				return;
			}

			// Transition to next dialog if A or Space or Enter pressed
			if ( m_CurrentDialogIndex != -2 && ( inputContext.IsSinglePress( Buttons.A ) || inputContext.IsSinglePress( Keys.Space ) || inputContext.IsSinglePress( Keys.Enter ) ) )
			{
				// Next is ignored until the intro transition is done. Pressing it during the -1
				// wait raises the index too, and the timer later resets it to 0.
				m_CurrentDialogIndex += 1;

				// When exceed, go to title
				if ( m_CurrentDialogIndex >= m_DialogBase.Components.Count )
				{
					Game.ScreenManager.TransitionTo( new TitleScreen( Game.ScreenManager ) );
				}
			}

			// Transition when skipped
			if ( inputContext.IsSinglePress( Keys.Escape ) || inputContext.IsSinglePress( Buttons.B ) || inputContext.IsSinglePress( Buttons.Start ) )
			{
				// Fade Fast
				m_Screen.TransitionOffTime = .05f;

				Game.ScreenManager.TransitionTo( new TitleScreen( Game.ScreenManager ) );
			}
		}
	}
}
