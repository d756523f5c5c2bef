/*
 * Custom-painted WinForms controls for the launcher window. ModernButton draws a rounded, filled
 * button whose colours depend on its Primary and Dark flags and on its hover and enabled state.
 * LauncherCard draws a rounded panel with a fixed fill and border. Both turn on user painting with
 * double buffering, so each repaint draws the whole shape.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TordaRel {
public class ModernButton:Button{
  /// <summary>
  /// Primary takes precedence over Dark when colours are chosen. Surface, when set, is the colour
  /// painted outside the rounded corners. The mouse handlers toggle hover and invalidate, so the
  /// colour change is redrawn.
  /// </summary>
  public bool Primary;public bool Dark;public Color Surface=Color.Empty;bool hover;
  public ModernButton(){FlatStyle=FlatStyle.Flat;FlatAppearance.BorderSize=0;Cursor=Cursors.Hand;SetStyle(ControlStyles.UserPaint|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer,true);}
  protected override void OnMouseEnter(EventArgs e){hover=true;Invalidate();base.OnMouseEnter(e);}
  protected override void OnMouseLeave(EventArgs e){hover=false;Invalidate();base.OnMouseLeave(e);}
  protected override void OnPaint(PaintEventArgs e){
    e.Graphics.SmoothingMode=SmoothingMode.AntiAlias;
    // Clearing first paints the corner areas the path does not cover. It uses Surface, else the
    // parent's BackColor, else white when there is no parent.
    e.Graphics.Clear(!Surface.IsEmpty?Surface:(Parent==null?Color.White:Parent.BackColor));
    // Only the Primary style has a separate disabled fill. Dark and plain buttons change colour on
    // hover but not with Enabled.
    Color c=Primary?(Enabled?(hover?Color.FromArgb(20,205,173):Color.FromArgb(13,178,157)):Color.FromArgb(37,77,83)):(Dark?(hover?Color.FromArgb(38,65,81):Color.FromArgb(24,43,58)):(hover?Color.FromArgb(237,243,241):Color.FromArgb(246,248,247)));
    // Each arc sits in an 18-pixel square, which gives 9-pixel corner radii. The rectangle is one
    // pixel smaller than the control so the right and bottom edges of the path stay visible.
    int r=18; Rectangle b=new Rectangle(0,0,Width-1,Height-1);
    using(GraphicsPath p=new GraphicsPath()){
      p.AddArc(b.Left,b.Top,r,r,180,90);p.AddArc(b.Right-r,b.Top,r,r,270,90);p.AddArc(b.Right-r,b.Bottom-r,r,r,0,90);p.AddArc(b.Left,b.Bottom-r,r,r,90,90);p.CloseFigure();
      // The fill is a gradient at 25 degrees to a second colour only for an enabled Primary
      // button. Otherwise both ends are c and the fill is solid.
      using(LinearGradientBrush br=new LinearGradientBrush(b,c,Primary&&Enabled?Color.FromArgb(20,139,161):c,25)) e.Graphics.FillPath(br,p);
      if(Focused&&ShowFocusCues){using(Pen pen=new Pen(Color.FromArgb(70,160,145),2))e.Graphics.DrawPath(pen,p);}    }
    // Text is light on Dark or Primary buttons, dimmer when disabled, and dark grey otherwise. It
    // is centred on a single line.
    TextRenderer.DrawText(e.Graphics,Text,Font,b,(Dark||Primary)?(Enabled?Color.FromArgb(236,252,249):Color.FromArgb(137,174,177)):Color.FromArgb(63,86,79),TextFormatFlags.HorizontalCenter|TextFormatFlags.VerticalCenter|TextFormatFlags.SingleLine);
  }
}
public class LauncherCard:Panel{
  public static readonly Color Fill=Color.FromArgb(23,43,60);
  public LauncherCard(){BackColor=Color.Transparent;SetStyle(ControlStyles.UserPaint|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer,true);}
  /// <summary>
  /// Paints the base background first, then a rounded shape. Its arcs sit in 32-pixel squares,
  /// giving 16-pixel corner radii, and the shape is filled with Fill and outlined in a lighter
  /// border colour.
  /// </summary>
  protected override void OnPaint(PaintEventArgs e){base.OnPaint(e);e.Graphics.SmoothingMode=SmoothingMode.AntiAlias;int r=32;Rectangle b=new Rectangle(0,0,Width-1,Height-1);using(GraphicsPath p=new GraphicsPath()){p.AddArc(b.Left,b.Top,r,r,180,90);p.AddArc(b.Right-r,b.Top,r,r,270,90);p.AddArc(b.Right-r,b.Bottom-r,r,r,0,90);p.AddArc(b.Left,b.Bottom-r,r,r,90,90);p.CloseFigure();using(SolidBrush f=new SolidBrush(Fill))e.Graphics.FillPath(f,p);using(Pen pen=new Pen(Color.FromArgb(49,78,94)))e.Graphics.DrawPath(pen,p);}}
}
}
