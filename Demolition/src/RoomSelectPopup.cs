using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Demolition
{
	/// <summary>
	/// Popup that lists one floor's rooms in a 3×2 grid and shows each room's lock, A-grade mark,
	/// title and best score. Clicking an unlocked room starts that level.
	/// </summary>
	public class RoomSelectPopup : GameObject
	{
		//-----------------------------------------------------------
		// Constructor.
		//-----------------------------------------------------------
		public RoomSelectPopup( ScreenManager screenManager )
			: base( "RoomSelectPopup" )
		{
			screenManager.Popups.Add( this );

			// Game
			m_GameState = Nearest<GameStateComponent>();

			// Level Manager
			m_LevelManager = Nearest<LevelManagerComponent>();


			// Game Screen ( for transitioning and removing itself )
			m_Screen = new GameScreenComponent();
			m_Screen.TransitionOnTime = ANIMATION_TIME;
			m_Screen.TransitionOffTime = ANIMATION_TIME;
			m_Screen.OnTransitionChanged = Screen_TransitionChanged;
			// Keeps this popup alive while the locked-room popup sits on top of it, so it can come
			// back when that popup closes.
			m_Screen.PreserveOnRemoval = true;  // We need to get it back if other popup removed
			AddComponent( m_Screen );

			// Input Handler
			AddComponent( new InputHandlerComponent( HandleInput ) );

			// Update Handler
			AddComponent( new UpdateableComponent( OnUpdate ) );



			// Title Text
			ComponentWrapper<TextComponent> titleTextWrapper = new ComponentWrapper<TextComponent>( "TitleText", this );
			m_TitleText = titleTextWrapper.Component;
			m_TitleText.Color = Color.White;
			m_TitleText.Font = GetContentManager().Load<SpriteFont>( "Content/Fonts/LargeFont" );
			m_TitleText.Size = .08f;
			m_TitleText.IsShadowed = true;
			m_TitleText.Position = new Vector2( .5f, .12f );
			m_TitleText.HorizontalAlignment = TextHorizontalAlignment.Center;

			// Room Title Text
			ComponentWrapper<TextComponent> roomTitleTextWrapper = new ComponentWrapper<TextComponent>( "RoomTitleText", this );
			m_RoomTitleText = roomTitleTextWrapper.Component;
			m_RoomTitleText.Color = new Color( 86, 71, 235 );
			m_RoomTitleText.Font = GetContentManager().Load<SpriteFont>( "Content/Fonts/SmallFont" );
			m_RoomTitleText.SetNaturalSize( Game.GraphicsDevice );
			m_RoomTitleText.IsShadowed = false;
			m_RoomTitleText.Alpha = 0.7f;
			m_RoomTitleText.Position = new Vector2( 0.2f, 0.73f );
			m_RoomTitleText.HorizontalAlignment = TextHorizontalAlignment.Left;

			// Score Text
			ComponentWrapper<TextComponent> scoreTextWrapper = new ComponentWrapper<TextComponent>( "ScoreText", this );
			m_ScoreText = scoreTextWrapper.Component;
			m_ScoreText.Color = new Color( 86, 71, 235 );
			m_ScoreText.Font = GetContentManager().Load<SpriteFont>( "Content/Fonts/SmallFont" );
			m_ScoreText.SetNaturalSize( Game.GraphicsDevice );
			m_ScoreText.IsShadowed = false;
			m_ScoreText.Alpha = 0.7f;
			m_ScoreText.Position = new Vector2( 0.8f, 0.73f );
			m_ScoreText.HorizontalAlignment = TextHorizontalAlignment.Right;


			// Room Menu
			m_RoomMenu = new RoomMenu( this );
			// Back does nothing unless OnBack has been assigned, and the menu is only transitioned
			// off when it is.
			m_RoomMenu.OnMenuBack = () =>
				{
					if ( OnBack != null )
					{
						m_RoomMenu.TransitionOff();
						OnBack();
					}
				};

			m_RoomMenu.OnItemChanged = RoomMenu_ItemChanged;

			// Layout for 3 columns and 2 rows
			m_RoomMenu.RowSize = 3;
			m_RoomMenu.RowCount = 2;

			// Position and scale the menu
			m_RoomMenu.Position = new Vector2( 0.5f, 0.45f );
			m_RoomMenu.Size = new Vector2( 0.47f, 0.45f );  // Stop just before text below

			// Hide until it is visible
			m_RoomMenu.Hide();

			// Room Locked Popup
			SpriteFont roomLockedFont = GetContentManager().Load<SpriteFont>( "Content/Fonts/DialogFont" );
			m_RoomLockedPopup = new PromptPopup(
					Game.ScreenManager, "Beat earlier rooms to unlock this one.", () =>
					{
						Game.ScreenManager.TransitionPopupOff( m_RoomLockedPopup );
						// Resume is handled by remove since we set it to preserve over that step
					},
					null, "{A} OK"
				)
			{
				Font = roomLockedFont,
				ButtonsFont = roomLockedFont
			};
			// Kept after removal so the same popup instance can be shown again each time a locked
			// room is picked.
			m_RoomLockedPopup.Find<GameScreenComponent>().PreserveOnRemoval = true;   // We need to get it back if other popup removed


		}

		// When back is chosen
		public Action OnBack;

		// When room floor in focus
		public int CurrentFloor
		{
			get { return m_CurrentFloor; }
			set
			{
				m_CurrentFloor = value;
				// Setting the floor rebuilds the whole menu, so this should be done before the
				// popup is shown.
				SetFloor( value );
			}
		}

		//-------------------------------------------------------
		// Menu Item Click
		//-------------------------------------------------------
		private void RoomMenuItem_Click()
		{
			GameLevel firstLevelInFloor = m_LevelManager.GetFirstLevelInFloor( CurrentFloor );
			// The menu slot maps to a level index by offsetting from the floor's first level. This
			// holds because SetFloor adds the rooms in consecutive level order.
			int newLevelIndex = firstLevelInFloor.Index + m_RoomMenu.SelectedIndex;

			// If selected level is unlocked
			if ( newLevelIndex <= m_GameState.HighestUnlockedLevelIndex )
			{
				// Start this level
				m_LevelManager.SetCurrentLevel( newLevelIndex );

				// Remove this popup.
				Game.ScreenManager.TransitionPopupOff( this );
				m_RoomMenu.TransitionOff();

				// Start game
				Game.ScreenManager.TransitionTo( new GameplayScreen( Game.ScreenManager ) );
			}
			else
			{
				// Show sorry room locked popup.  It will handle resuming.
				Game.ScreenManager.TransitionPopupOn( m_RoomLockedPopup );
			}
		}

		/// <summary>
		/// When room menu item changes
		/// </summary>
		private void RoomMenu_ItemChanged()
		{
			Nearest<SoundBankComponent>().Play( "SelectBlip" );
			UpdateRoomDetailsDisplay();
		}

		/// <summary>
		/// Set up the current floor number
		/// </summary>
		/// <param name="floorNumber"></param>
		private void SetFloor( int floorNumber )
		{
			// Do Title
			m_TitleText.TextBuilder.Length = 0;
			// Gives a title such as "1st Floor" when floorNumber is 1.
			m_TitleText.TextBuilder.Append( StringUtilities.GetOrdinal( floorNumber ) + " Floor" );

			// Find the first level that has the same floor
			int firstLevelIndex = m_LevelManager.GetFirstLevelInFloor( floorNumber ).Index;

			// Build rooms
			m_RoomMenu.ItemRoot.Empty();
			// Adds at most six rooms and stops early at the end of the level list or when the next
			// level belongs to a different floor.
			for ( int i = 0; i < RoomsPerFloor; ++i )
			{
				GameLevel thisLevel = null;
				if ( firstLevelIndex + i < m_LevelManager.Levels.Count )
				{
					thisLevel = m_LevelManager.Levels[firstLevelIndex + i];
				}

				// If not found or not on this floor, fall out
				if ( thisLevel == null || thisLevel.Floor != floorNumber )
				{
					break;
				}

				// Add the number item
				var item = new RoomMenuItem( m_RoomMenu );
				// Room numbers shown to the player start at 1 within the floor.
				item.LevelNumber = i + 1;
				item.OnClick = RoomMenuItem_Click;

				// Show lock icon if level is not yet unlocked
				item.ShowLock = ( m_GameState.HighestUnlockedLevelIndex < thisLevel.Index );

				// Show A if score is A
				int levelScore = m_LevelManager.HighScores[thisLevel.Index];
				if ( thisLevel.GetScoreGrade( levelScore ) == ScoreGrade.A )
				{
					item.ShowGradeA = true;
				}
				else
				{
					item.ShowGradeA = false;
				}
			}

			// Select the first one
			m_RoomMenu.SelectedIndex = 0;

			// If current level is in this floor, select it
			int currentLevelIndex = 0;
			// With no current level, currentLevelIndex stays 0, so floor 1 still selects its first
			// room when it starts at level 0.
			if ( m_LevelManager.CurrentLevel != null )
			{
				currentLevelIndex = m_LevelManager.CurrentLevel.Index;
			}
			// Picks the current level only when it is one of this floor's rooms, and otherwise
			// leaves the first room selected.
			if ( currentLevelIndex >= firstLevelIndex && currentLevelIndex < firstLevelIndex + m_RoomMenu.ItemRoot.Children.Count )
			{
				m_RoomMenu.SelectedIndex = currentLevelIndex - firstLevelIndex;
			}

			// Update rooms
			m_RoomMenu.UpdateLayout();
			m_RoomMenu.UpdateItemSelectedStates();

			// Update details
			UpdateRoomDetailsDisplay();
		}

		/// <summary>
		/// Update screen on transition changed.  Fade title in and fade out.
		/// </summary>
		private void Screen_TransitionChanged( float transitionPosition )
		{
			// The texts fade together with the popup's transition, which runs from 0 to 1.
			m_TitleText.Alpha = transitionPosition;
			m_RoomTitleText.Alpha = transitionPosition;
			m_ScoreText.Alpha = transitionPosition;

			// After halfway on transition
			if ( m_Screen.TransitionState == ScreenTransitionState.On && transitionPosition >= .5f )
			{
				m_RoomMenu.TransitionOn();		// Show menu after the screen slides in
			}
		}

		/// <summary>
		/// Get the level that is currently selected.
		/// </summary>
		private GameLevel GetSelectedLevel()
		{
			GameLevel firstLevelInFloor = m_LevelManager.GetFirstLevelInFloor( CurrentFloor );
			int index = firstLevelInFloor.Index + m_RoomMenu.SelectedIndex;
			// Returns null when the selection runs past the end of the level list.
			if ( index < m_LevelManager.Levels.Count )
			{
				return m_LevelManager.Levels[index];
			}
			else
			{
				return null;
			}
		}

		private void HandleInput( InputContext inputContext )
		{

		}

		/// <summary>
		/// Update room every frame
		/// </summary>
		private void OnUpdate( GameTime gameTime )
		{
			// Ignore input until transition is finished
			if ( m_Screen.IsOnTop == false || m_Screen.TransitionPosition < 0.5f )
			{
				Find<InputHandlerComponent>().IsActive = false;
			}
			else
			{
				Find<InputHandlerComponent>().IsActive = true;
			}
		}

		/// <summary>
		/// Update the room details, depending on what menu item is selected.
		/// </summary>
		private void UpdateRoomDetailsDisplay()
		{
			GameLevel level = GetSelectedLevel();

			// Update Room Number
			m_RoomTitleText.TextBuilder.Length = 0;
			m_RoomTitleText.TextBuilder.Append( "Room " );
			// Gives text like "Room 2-3" for floor 2, slot 3.
			m_RoomTitleText.TextBuilder.Append( CurrentFloor );
			m_RoomTitleText.TextBuilder.Append( "-" );
			m_RoomTitleText.TextBuilder.Append( m_RoomMenu.SelectedIndex + 1 );

			// Score and Grade
			m_ScoreText.TextBuilder.Length = 0;
			// This dereferences the selected level, which assumes the selected slot maps to an
			// existing level.
			int highScore = m_LevelManager.HighScores[level.Index];
			// Only post high score if exists
			if ( highScore > 0 )
			{
				m_ScoreText.TextBuilder.Append( "Score: " );
				m_ScoreText.TextBuilder.Append( highScore );
				m_ScoreText.TextBuilder.Append( "    Grade: " );
				m_ScoreText.TextBuilder.Append( level.GetScoreGradeText( highScore ) );
			}

		}

		private const float ANIMATION_TIME = 0.15f;

		private const int RoomsPerFloor = 6;

		private GameScreenComponent m_Screen;

		private GameStateComponent m_GameState;
		private LevelManagerComponent m_LevelManager;

		private RoomMenu m_RoomMenu;

		private PromptPopup m_RoomLockedPopup;


		// Texts
		private TextComponent m_TitleText;
		private TextComponent m_RoomTitleText;
		private TextComponent m_ScoreText;


		private int m_CurrentFloor = 1;
	}

	/// <summary>
	/// Customize the floortmenu item
	/// </summary>
	public class FloorMenuItem : SimpleMenuItem
	{
		//-----------------------------------------------------------
		// Constructor
		//-----------------------------------------------------------
		public FloorMenuItem( Menu parent )
			: base( parent, "" )
		{
			// Menu item for a floor that shows a lock icon offset from its text and passes its
			// floor number to OnFloorClick when clicked.
			Floor = 1;
			Font = GetContentManager().Load<SpriteFont>( "Content/Fonts/MediumFont" );
			FontSize = TextComponent.GetNaturalSize( Font, Game.GraphicsDevice ) * .8f;

			// A little faster transition for textedit
			TransitionOnTime = TransitionOffTime = .1f;

			// Lock Icon
			ComponentWrapper<SpriteComponent> spriteWrapper = new ComponentWrapper<SpriteComponent>( this );
			m_LockIcon = spriteWrapper.Component;
			// The lock is placed relative to the item, and the Position setter keeps it there
			// whenever the item moves.
			m_LockIcon.Position = Position + LOCK_OFFSET;
			m_LockIcon.Texture = GetContentManager().Load<Texture2D>( "Content/Textures/LockIcon" );
			m_LockIcon.SetNaturalSize();
			m_LockIcon.Size *= .7f;

			// Default onclick
			OnClick = () =>
				{
					if ( OnFloorClick != null )
					{
						OnFloorClick( Floor );
					}
				};

			// Recalculates layout info
			m_Menu.UpdateLayout();
		}

		// The floor number this button represents
		public int Floor;

		// Is this level locked
		private bool m_LevelIsLocked;

		// When clicked
		public Action<int> OnFloorClick;

		// Lock on this level or if unlocked
		private SpriteComponent m_LockIcon;


		/// <summary>
		/// Is level locked
		/// </summary>
		public virtual bool LevelIsLocked
		{
			get
			{
				return m_LevelIsLocked;
			}
			set
			{
				m_LevelIsLocked = value;
				// The null check covers calls made before the constructor has created the icon.
				if ( m_LockIcon != null )
				{
					m_LockIcon.Visible = value;
				}
			}
		}

		/// <summary>
		/// Position
		/// </summary>
		public override Vector2 Position
		{
			get
			{
				return base.Position;
			}
			set
			{
				base.Position = value;

				// Do lock icon
				if ( m_LockIcon != null )
				{
					m_LockIcon.Position = base.Position + LOCK_OFFSET;
				}
			}
		}


		/// <summary>
		/// Size
		/// </summary>
		public override Vector2 Size
		{
			get
			{
				// Adds 0.01 of vertical spacing between items when the menu lays them out.
				return new Vector2( base.Size.X, base.Size.Y + VERTICAL_SPACE_EXTRA );
			}
		}

		private const float VERTICAL_SPACE_EXTRA = 0.01f;

		static readonly Vector2 LOCK_OFFSET = new Vector2( 0.085f, 0.025f );
		
		//-----------------------------------------------------------
		// Event Handlers
		//-----------------------------------------------------------

		/// <summary>
		/// Update
		/// </summary>
		protected override void Update( GameTime gameTime )
		{
			// Copy transition amount to lock
			m_LockIcon.Alpha = m_TransitionPosition;

			base.Update( gameTime );
		}
	}
}
