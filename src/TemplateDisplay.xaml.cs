/*
 * Modal picker control that lists Template objects in a ListView named templateList, hosted by a
 * window that ShowWindow creates. OK or a double-click calls Accept, which stores the selected
 * item, sets the accepted flag and closes the hosting window; Cancel closes the window with the
 * flag left false. The size handler keeps the fourth column filling the leftover width, using a
 * ScrollViewer found lazily in the list's visual tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections;
using System.Windows.Interop;

namespace BicaRaCom
{
    /// <summary>
    /// Interaction logic for TemplateDisplay.xaml
    /// </summary>
    public partial class TemplateDisplay : System.Windows.Controls.UserControl
    {
        ScrollViewer mTemplateListScrollView_;
        /// <summary>
        /// Searches breadth-first from templateList for the first ScrollViewer among its visual
        /// descendants and caches it. If none exists yet, for example before the template is
        /// applied, it returns null and searches again on the next call.
        /// </summary>
        private ScrollViewer mTemplateListScrollView
        {
            get
            {
                if (mTemplateListScrollView_ == null)
                {
                    Queue<DependencyObject> elementsToBeProcessed = new Queue<DependencyObject>();
                    elementsToBeProcessed.Enqueue(templateList);

                    while (elementsToBeProcessed.Count > 0)
                    {
                        DependencyObject element = elementsToBeProcessed.Dequeue();

                        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
                        {
                            DependencyObject child = VisualTreeHelper.GetChild(element, i);
                            mTemplateListScrollView_ = child as ScrollViewer;
                            if (mTemplateListScrollView_ != null)
                            {
                                return mTemplateListScrollView_;
                            }
                            else
                            {
                                elementsToBeProcessed.Enqueue(child);
                            }
                        }
                    }
                }
                return mTemplateListScrollView_;
            }
        }
        private bool m_accepted;

        public Template SelectedTemplate { get; private set; }

        public bool IsAccepted()
        {
            return m_accepted;
        }

        public TemplateDisplay(List<Template> templates)
        {
            InitializeComponent();
            templateList.ItemsSource = templates;
            m_accepted = false;
        }

        private void Accept()
        {
            // With nothing selected the user sees a message and the window stays open, so
            // SelectedTemplate is never null once m_accepted is true.
            SelectedTemplate = (Template)templateList.SelectedItem;
            if (SelectedTemplate == null)
            {
                System.Windows.MessageBox.Show("Není zvolena žádná šablona", "Chyba", System.Windows.MessageBoxButton.OK);
                return;
            }
            this.m_accepted = true;
            Window.GetWindow(this).Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Accept();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Reject();
        }

        private void templateList_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ListView listView = (ListView)sender;
            GridView gView = (GridView)listView.View;

            double width = listView.ActualWidth;

            // A visible vertical scrollbar takes width from the columns, so its system width is
            // subtracted first.
            if (mTemplateListScrollView.ComputedVerticalScrollBarVisibility == Visibility.Visible)
            {
                width -= SystemParameters.VerticalScrollBarWidth;
            }

            // Gives the fourth column whatever the first three leave, less a 10-unit margin, with
            // a floor of 100; for example, a width of 680, a 17 scrollbar and columns of 100, 150
            // and 200 give 680 - 17 - 450 - 10 = 203.
            var workingWidth = width - gView.Columns[0].ActualWidth - gView.Columns[1].ActualWidth - gView.Columns[2].ActualWidth - 10;
            workingWidth = Math.Max(workingWidth, 100);
            gView.Columns[3].Width = workingWidth;
        }

        private void templateList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click accepts the current selection just as the OK button does.
            Accept();
        }

        private void Reject()
        {
            Window.GetWindow(this).Close();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Closing += new System.ComponentModel.CancelEventHandler(OnWindowClose);
        }

        private void OnWindowClose(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }
    }
}
