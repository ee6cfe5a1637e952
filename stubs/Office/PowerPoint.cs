// Stand-in for the PowerPoint primary interop assembly (Microsoft.Office.Interop.PowerPoint): the object model the
// add-in uses, under the PIA's names and signatures. The working objects behind it are in PowerPointObjects.cs.
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    /// <summary>
    /// Only three of PowerPoint's many entry effects are listed, with the PIA's values; the other
    /// enums in this file are likewise cut down to a few members.
    /// </summary>
    public enum PpEntryEffect
    {
        ppEffectNone = 0,
        ppEffectCut = 257,
        ppEffectAppear = 3844
    }

    public enum PpSaveAsFileType
    {
        ppSaveAsPresentation = 1,
        ppSaveAsDefault = 11,
        ppSaveAsPNG = 18
    }

    public enum PpSlideShowPointerType
    {
        ppSlideShowPointerNone = 0,
        ppSlideShowPointerArrow = 1,
        ppSlideShowPointerPen = 2,
        ppSlideShowPointerAlwaysHidden = 3,
        ppSlideShowPointerAutoArrow = 4,
        ppSlideShowPointerEraser = 5
    }

    public enum PpSlideShowState
    {
        ppSlideShowRunning = 1,
        ppSlideShowPaused = 2,
        ppSlideShowBlackScreen = 3,
        ppSlideShowWhiteScreen = 4,
        ppSlideShowDone = 5
    }

    public enum PpSlideShowType
    {
        ppShowTypeSpeaker = 1,
        ppShowTypeWindow = 2,
        ppShowTypeKiosk = 3
    }

    public delegate void EApplication_WindowActivateEventHandler(Presentation Pres, DocumentWindow Wn);
    public delegate void EApplication_SlideShowBeginEventHandler(SlideShowWindow Wn);
    public delegate void EApplication_SlideShowNextSlideEventHandler(SlideShowWindow Wn);
    public delegate void EApplication_SlideShowEndEventHandler(Presentation Pres);
    public delegate void EApplication_PresentationCloseEventHandler(Presentation Pres);
    public delegate void EApplication_PresentationOpenEventHandler(Presentation Pres);

    public interface EApplication_Event
    {
        event EApplication_WindowActivateEventHandler WindowActivate;
        event EApplication_SlideShowBeginEventHandler SlideShowBegin;
        event EApplication_SlideShowNextSlideEventHandler SlideShowNextSlide;
        event EApplication_SlideShowEndEventHandler SlideShowEnd;
        event EApplication_PresentationCloseEventHandler PresentationClose;
        event EApplication_PresentationOpenEventHandler PresentationOpen;
    }

    /// <summary>
    /// Each interface in this file declares only a small part of the PIA's members (PowerPoint's
    /// Application also has Quit, Visible and Windows, for instance), so code that calls members
    /// not listed here does not compile against this stub.
    /// </summary>
    public interface Application : EApplication_Event
    {
        string Version { get; }
        int HWND { get; }
        Presentations Presentations { get; }
        Presentation ActivePresentation { get; }
        DocumentWindow ActiveWindow { get; }
        SlideShowWindows SlideShowWindows { get; }
        CommandBars CommandBars { get; }
    }

    public interface Presentations
    {
        int Count { get; }
        Presentation this[object Index] { get; }
        Presentation Open(string FileName, MsoTriState ReadOnly = MsoTriState.msoFalse, MsoTriState Untitled = MsoTriState.msoFalse, MsoTriState WithWindow = MsoTriState.msoTrue);
    }

    public interface Presentation
    {
        string FullName { get; }
        MsoTriState Saved { get; set; }
        Slides Slides { get; }
        PageSetup PageSetup { get; }
        SlideShowSettings SlideShowSettings { get; }
        SlideShowWindow SlideShowWindow { get; }
        dynamic BuiltInDocumentProperties { get; }
        void SaveAs(string FileName, PpSaveAsFileType FileFormat = PpSaveAsFileType.ppSaveAsDefault, MsoTriState EmbedTrueTypeFonts = MsoTriState.msoTriStateMixed);
        void Close();
    }

    public interface Slides
    {
        int Count { get; }
        Slide this[object Index] { get; }
        SlideRange Range(object Index);
    }

    public interface Slide
    {
        Shapes Shapes { get; }
        Master Master { get; }
        SlideShowTransition SlideShowTransition { get; }
        void Select();
    }

    public interface Master
    {
        float Height { get; }
    }

    public interface PageSetup
    {
        float SlideWidth { get; set; }
        float SlideHeight { get; set; }
    }

    public interface SlideShowTransition
    {
        PpEntryEffect EntryEffect { get; set; }
        float Duration { get; set; }
    }

    public interface Shapes
    {
        int Count { get; }
        MsoTriState HasTitle { get; }
        Shape Title { get; }
        Shape this[object Index] { get; }
    }

    public interface Shape
    {
        MsoTriState HasTextFrame { get; }
        TextFrame TextFrame { get; }
    }

    public interface TextFrame
    {
        MsoTriState HasText { get; }
        TextRange TextRange { get; }
    }

    public interface TextRange
    {
        string Text { get; set; }
        float BoundTop { get; }
        Font Font { get; }
    }

    public interface Font
    {
        float Size { get; set; }
    }

    public interface DocumentWindow
    {
        Selection Selection { get; }
        void Activate();
    }

    public interface Selection
    {
        SlideRange SlideRange { get; }
    }

    public interface SlideRange
    {
        int Count { get; }
        int SlideIndex { get; }
        void Select();
    }

    public interface SlideShowSettings
    {
        PpSlideShowType ShowType { get; set; }
        SlideShowWindow Run();
    }

    public interface SlideShowWindows
    {
        int Count { get; }
        SlideShowWindow this[int Index] { get; }
    }

    public interface SlideShowWindow
    {
        int HWND { get; }
        float Left { get; set; }
        float Top { get; set; }
        Presentation Presentation { get; }
        SlideShowView View { get; }
        void Activate();
    }

    public interface SlideShowView
    {
        int CurrentShowPosition { get; }
        Slide Slide { get; }
        PpSlideShowState State { get; set; }
        PpSlideShowPointerType PointerType { get; set; }
        ColorFormat PointerColor { get; }
        void GotoSlide(int Index, MsoTriState ResetSlide = MsoTriState.msoTrue);
        void Next();
        void Exit();
    }

    public interface ColorFormat
    {
        int RGB { get; set; }
    }
}
