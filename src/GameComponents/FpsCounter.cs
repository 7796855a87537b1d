using System;
using System.Collections.Generic;

using GlasshouseEngine.Managers;
using GlasshouseEngine.Settings;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GlasshouseEngine.GameComponents
{
    public class FpsCounter : DrawableGameComponent
    {
        const int WIDTH = 200;	// Width of the graph, leave this, it match the array size
        const int HEIGHT = 100;	// Height of the graph, has to stay
        const int MAX_FPS = 200;	// Above this fps the graph will show it at 200, just an arbitrary abs max.
        const long MAX_MEMORY = 1000000000;	// 1 GB
        const int LEGEND_DIVISIONS = 8;	// This draws division lines and numbers at regular intervals

        Texture2D _frameGraph;
        Rectangle _frameGraphRect;
        SpriteBatch _batch;
        List<double> _fpsHistory;
        List<long> _memoryHistory;
        List<int> _collectionsHistory;
        Color[] _emptyData;
        Color[] _divisionLineData;

        int _numCollections;

        double fps;
        public float FPS { get { return (float)fps; } }

        Color _backgroundColor;
        Color _fpsColor;
        Color _memoryColor;
        Color _garbageCollectionColor;
        Color _graphLinesColor;
        SpriteFont _pixelFont;

        public FpsCounter(Game game) : base(game)
        {
            _emptyData = new Color[ WIDTH * HEIGHT ];
            _divisionLineData = new Color[ WIDTH ];

            BackgroundColor = new Color(0, 0, 0, 100);
            FPSColor = new Color(255, 0, 255, 255);
            GraphLinesColor = new Color(255, 255, 255, 100);
            MemoryColor = new Color(0, 255, 0, 255);
            GarbageCollectionColor = new Color(255, 0, 0, 255);
        }

        public Color BackgroundColor
        {
            set 
            {
                _backgroundColor = value;

                for( int i = 0; i < _emptyData.Length; i++ )
                {
                    _emptyData[i] = _backgroundColor;
                }
            }
            get { return _backgroundColor; }
        }
        public Color FPSColor { set { _fpsColor = value; } get { return _fpsColor; } }
        public Color MemoryColor { set { _memoryColor = value; } get { return _memoryColor; } }
        public Color GarbageCollectionColor { set { _garbageCollectionColor = value; } get { return _garbageCollectionColor; } }

        public Color GraphLinesColor 
        {
            set 
            {
                _graphLinesColor = value;

                for( int i = 0; i < _divisionLineData.Length; i++ )
                {
                    _divisionLineData[i] = _graphLinesColor; 
                }
            }
            get { return _graphLinesColor; }
        }

        public SpriteFont Font { set { _pixelFont = value; } }


        public override void Initialize()
        {
            _frameGraph = new Texture2D(Game.GraphicsDevice, WIDTH, HEIGHT, 1, TextureUsage.None, SurfaceFormat.Color);
            _frameGraphRect = new Rectangle(0, 0, _frameGraph.Width, _frameGraph.Height);


            _batch = new SpriteBatch(Game.GraphicsDevice);

            _fpsHistory = new List<double>();
            _memoryHistory = new List<long>();
            _collectionsHistory = new List<int>();

            Enabled = false;
            
            base.Initialize();
        }

        protected override void LoadContent()
        {
            _pixelFont = Game.Content.Load<SpriteFont>(Directories.GetFontPath("PixelFont"));

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // add new values to the history
            fps = 1.0 / gameTime.ElapsedRealTime.TotalSeconds;
            _fpsHistory.Add(fps);
            if (_fpsHistory.Count > WIDTH)
                _fpsHistory.RemoveAt(0);

            long memoryUsed = System.GC.GetTotalMemory(false);
            _memoryHistory.Add(memoryUsed);
            if (_memoryHistory.Count > WIDTH)
                _memoryHistory.RemoveAt(0);

            int collections = 0;

            collections = System.GC.CollectionCount(0);
            if (collections > _numCollections)
            {
                _collectionsHistory.Add(collections - _numCollections);
                _numCollections = collections;
            }
            else
            {
                _collectionsHistory.Add(0);
            }

            if (_collectionsHistory.Count > WIDTH)
                _collectionsHistory.RemoveAt(0);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // if we're disabled then just return and don't draw anything
            if (!Enabled)
                return;

            // create our new graph texture
            Color[] data = GetGraph();
            _frameGraph.SetData<Color>(0, _frameGraphRect, data, 0, data.Length, SetDataOptions.Discard);

            // draw the sprite centered on the bottom of the screen
            _batch.Begin( SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None );
            _batch.Draw(_frameGraph, Vector2.Zero, Color.White);

            DrawLegend( _batch );

            _batch.End();

            base.Draw(gameTime);
        }


        private void DrawLegend(SpriteBatch batch)
        {
            // draw the division labels
            for (int i = 1; i <= LEGEND_DIVISIONS; i++)
            {
                string label = ( 25 * i ).ToString(); 
                float labelOffset = _pixelFont.MeasureString(label).Y;
                Vector2 labelPosition = new Vector2(0.0f, HEIGHT - 12 * i - labelOffset / 2.0f);
                batch.DrawString(_pixelFont, label, labelPosition, Color.White );
            }

            // draw the fps count
			int fpsCount = (int)fps;
            batch.DrawString(_pixelFont, fpsCount.ToString(), new Vector2(WIDTH - _pixelFont.MeasureString(fpsCount.ToString()).X, 0.0f), Color.White);
        }

        /// <summary>
        /// Constructs a new graph texture from the accumulated FPS, Memory, and Garbage collection and returns the data
        /// that has to be applied to our texture
        /// </summary>
        /// <returns>Color[] - the array of color values defining each pixel color in our graph</returns>
        private Color[] GetGraph()
        {
            Color[] data = new Color[WIDTH * HEIGHT];
            data = FillBackground(data);
            data = DrawDivisionLines(data);
            data = DrawFPSGraph(data, _fpsColor);
            data = DrawMemoryGraph(data, _memoryColor);
            data = DrawGarbageCollectionGraph(data, _garbageCollectionColor);
            return data;
        }

        /// <summary>
        /// Draw the division lines.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private Color[] DrawDivisionLines(Color[] data)
        {
            // now draw the division lines
            for (int i = 1; i <= LEGEND_DIVISIONS; i++)
            {
                int index = HEIGHT - 12 * i;
                _divisionLineData.CopyTo(data, index * WIDTH);
            }

            return data;
        }

        /// <summary>
        /// Draw the graph for the Frames Per Second.  The FPS is configured to max out at 200 FPS in order to provide a more accurate scale
        /// based on desktop applications
        /// </summary>
        /// <param name="data"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        private Color[] DrawFPSGraph(Color[] data, Color col)
        {
            // now draw the new stats
            long count = _fpsHistory.Count;
            for (int i = 0; i < count - 1; i++)
            {
                double frames = _fpsHistory[i];
                if( frames > MAX_FPS)
                    frames = MAX_FPS;

                double pct = (MAX_FPS - frames) / MAX_FPS;
                int height = (int)((HEIGHT - 1) * pct);

                data[height * WIDTH + i] = col;
            }

            return data;
        }


        private Color[] DrawGarbageCollectionGraph(Color[] data, Color col)
        {
            // now draw the stat
            long count = _memoryHistory.Count;
            for (int i = 0; i < count; i++)
            {
                if (_collectionsHistory[i] > 0)
                {
                    int height = _collectionsHistory[i];
                    if (height > HEIGHT) height = HEIGHT;
                    for (int j = 0; j < height; j++)
                    {
                        data[j * WIDTH + i] = col;
                    }
                }                
            }

            return data;
        }

        private Color[] DrawMemoryGraph(Color[] data, Color col)
        {
            // now draw the new stats
            long count = _memoryHistory.Count;
            for (int i = 0; i < count - 1; i++)
            {
                long memory = _memoryHistory[i];
                if (memory > MAX_MEMORY)
                    memory = MAX_MEMORY;

                double pct = (MAX_MEMORY - memory) / (double)MAX_MEMORY;
                int height = (int)((HEIGHT - 1) * pct);


                data[height * WIDTH + i] = col;
            }

            return data;
        }

        /// <summary>
        /// Fill the background with the correct background color
        /// </summary>
        /// <param name="data">The data stream to operate on</param>
        /// <returns>An updated data stream</returns>
        private Color[] FillBackground(Color[] data)
        {
            this._emptyData.CopyTo(data, 0);
            return data;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _frameGraph.Dispose();
        }

        public void HandleInput(InputManager input)
        {
            // check for the debug toggle and responsively enable/disable
            if (input.KeyboardKeyJustPressed(Keys.G))
            {
                Enabled = !Enabled;
            }
        }
    }
}
