/*
 * Builds the window's visual tree in code: a header row with a title and two icon buttons sits
 * above a main grid. The main grid holds a search toolbar, clickable column labels, a scrolling
 * stack of rows and an overlay grid spanning all three rows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace IxroVio.Forms.Controls.mForms
{
    public partial class NotPaidListWindow : Window
    {
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;

            var root = new Grid();
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            TopHeaderLine = new Grid { Background = Brushes.WhiteSmoke };
            TopHeaderLine.MouseDown += Grid_MouseDown;
            wTitle = new Label { VerticalAlignment = VerticalAlignment.Center, FontWeight = FontWeights.Bold };
            TopHeaderLine.Children.Add(wTitle);

            var headerButtons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            var firstButton = MakeButtonGrid();
            firstButton.Children.Add(MakeEllipse());
            firstButton.Children.Add(MakeLine(6, 10, 14, 10));
            headerButtons.Children.Add(firstButton);
            var secondButton = MakeButtonGrid();
            secondButton.Children.Add(MakeLine(6, 6, 14, 14));
            secondButton.Children.Add(MakeLine(14, 6, 6, 14));
            headerButtons.Children.Add(secondButton);
            TopHeaderLine.Children.Add(headerButtons);
            Grid.SetRow(TopHeaderLine, 0);
            root.Children.Add(TopHeaderLine);

            MainGrid = new Grid();
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var sideButtons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left };
            sideButtons.Children.Add(MakeLine(0, 0, 0, 20));
            sideButtons.Children.Add(MakeLine(0, 0, 0, 20));
            var thirdButton = MakeButtonGrid();
            thirdButton.Children.Add(MakeEllipse());
            thirdButton.Children.Add(MakeLine(6, 6, 14, 14));
            thirdButton.Children.Add(MakeLine(14, 6, 6, 14));
            sideButtons.Children.Add(thirdButton);

            var toolbar = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(5) };
            toolbar.Children.Add(sideButtons);
            hdLabel = new Label { VerticalAlignment = VerticalAlignment.Center };
            toolbar.Children.Add(hdLabel);
            srchText = new TextBox { Width = 250, VerticalContentAlignment = VerticalAlignment.Center };
            srchText.TextChanged += SrchText_TextChanged;
            toolbar.Children.Add(srchText);
            crst = new Grid { Width = 20, Height = 20, Background = Brushes.Transparent };
            crst.Children.Add(new Line { X1 = 5, Y1 = 5, X2 = 15, Y2 = 15, Stroke = Brushes.Gray, StrokeThickness = 2 });
            crst.Children.Add(new Line { X1 = 15, Y1 = 5, X2 = 5, Y2 = 15, Stroke = Brushes.Gray, StrokeThickness = 2 });
            crst.MouseDown += crst_MouseDown;
            toolbar.Children.Add(crst);
            NPListType = new ComboBox { Width = 450, Margin = new Thickness(10, 0, 0, 0), DisplayMemberPath = "name" };
            NPListType.SelectionChanged += NPListType_SelectionChanged;
            toolbar.Children.Add(NPListType);
            var excelButton = new Button { Content = "Excel", Margin = new Thickness(10, 0, 0, 0), Padding = new Thickness(8, 2, 8, 2) };
            excelButton.Click += ToExcelClick;
            toolbar.Children.Add(excelButton);
            Grid.SetRow(toolbar, 0);
            MainGrid.Children.Add(toolbar);

            var headerLabels = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(5, 0, 5, 0) };
            headerLabels.Children.Add(MakeHeaderLabel(Label_MouseDown_1));
            headerLabels.Children.Add(MakeHeaderLabel(Label_MouseDown_2));
            headerLabels.Children.Add(MakeHeaderLabel(Label_MouseDown_3));
            headerLabels.Children.Add(MakeHeaderLabel(Label_MouseDown));
            headerLabels.Children.Add(MakeHeaderLabel(Label_MouseDown));
            headerLabels.Children.Add(MakeHeaderLabel(Label_MouseDown_4));
            headerLabels.Children.Add(MakeHeaderLabel(Label_MouseDown_5));
            Grid.SetRow(headerLabels, 1);
            MainGrid.Children.Add(headerLabels);

            DTable = new StackPanel();
            var scroller = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = DTable };
            Grid.SetRow(scroller, 2);
            MainGrid.Children.Add(scroller);

            Loader = new Grid();
            Grid.SetRowSpan(Loader, 3);
            MainGrid.Children.Add(Loader);

            Grid.SetRow(MainGrid, 1);
            root.Children.Add(MainGrid);

            Content = root;
        }

        private Grid MakeButtonGrid()
        {
            // The transparent background makes the whole 20x20 square clickable, not just the
            // drawn shapes.
            var grid = new Grid { Width = 20, Height = 20, Margin = new Thickness(2), Background = Brushes.Transparent };
            grid.MouseDown += Ellipse_MouseDown;
            return grid;
        }

        private Ellipse MakeEllipse()
        {
            var ellipse = new Ellipse { Fill = Brushes.LightGray };
            ellipse.MouseDown += Ellipse_MouseDown;
            return ellipse;
        }

        private Line MakeLine(double x1, double y1, double x2, double y2)
        {
            var line = new Line { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2, Stroke = Brushes.Black, StrokeThickness = 2 };
            line.MouseDown += Ellipse_MouseDown;
            return line;
        }

        private Label MakeHeaderLabel(System.Windows.Input.MouseButtonEventHandler handler)
        {
            var label = new Label { Cursor = System.Windows.Input.Cursors.Hand };
            label.MouseDown += handler;
            return label;
        }
    }
}
