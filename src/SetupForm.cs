/*
 * Shows a Kyrgyz/Russian window where the user picks one of four keyboard layout cards and
 * installs the chosen one. The constructor loads each card's picture from an embedded resource,
 * then calls SetLanguage and SelectVariant to fill in all text and the highlight. A click on any
 * part of a card goes to SelectVariant, which sets the shared selected index and repaints every
 * border. Installing runs this same executable elevated with an install argument on a worker
 * thread. While it runs, the busy flag blocks selecting, switching language, closing and starting
 * a second install.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

internal sealed class SetupForm : Form {
    /// <summary>
    /// The title and description arrays line up with the cards by index 0 to 3 and must hold four
    /// entries each, because every loop below runs to 4; the Ky arrays are used when lang is 0 and
    /// the Ru arrays otherwise.
    /// </summary>
    readonly string[] titlesKy = {"Негизги","Альтернативдүү","Ыңгайлуу","Өзүнчө баскычтар"};
    readonly string[] titlesRu = {"Основной","Альтернативный","Удобный","Отдельные клавиши"};
    readonly string[] descKy = {"ө — сан катарында; ү жана ң — оң жакта.","ң — жогорку сол бурчта; ү жана ө — оң жакта.","ө — щ ордунда; ү жана ң — оң жакта.","ү — сол Shift жанында; ө — оң Shift алдында; ң — Enter үстүндө."};
    readonly string[] descRu = {"ө — в цифровом ряду; ү и ң — справа.","ң — слева вверху; ү и ө — справа.","ө — на месте щ; ү и ң — справа.","ү — у левого Shift; ө — перед правым Shift; ң — над Enter."};
    /// <summary>
    /// Each per-card array uses the same index n, so cards[n], radios[n], desc[n], pictures[n] and
    /// images[n] all belong to one layout variant.
    /// </summary>
    readonly Panel[] cards = new Panel[4]; readonly RadioButton[] radios = new RadioButton[4];
    readonly Label[] desc = new Label[4]; readonly PictureBox[] pictures = new PictureBox[4]; readonly Image[] images = new Image[4];
    readonly ComboBox language = new ComboBox(); readonly Label heading = new Label(), intro = new Label(), note = new Label(), status = new Label(), copyright = new Label();
    readonly Button install = new Button(), close = new Button(); readonly ProgressBar progress = new ProgressBar();
    /// <summary>
    /// lang is 0 for Kyrgyz and 1 for Russian, and selected is the highlighted card index from 0 to
    /// 3.
    /// </summary>
    int lang, selected; bool busy; internal int Selected { get { return selected; } }
    string T(string ky, string ru) { return lang == 0 ? ky : ru; }
    public SetupForm() {
        Text = "Кыргызча клавиатура"; StartPosition = FormStartPosition.CenterScreen; ClientSize = new Size(1080, 804); MinimumSize = new Size(940, 734);
        AutoScaleMode = AutoScaleMode.Dpi; Font = new Font("Segoe UI", 10F); BackColor = Color.FromArgb(245,248,252);
        var root = new TableLayoutPanel { Dock=DockStyle.Fill, Padding=new Padding(22), ColumnCount=1, RowCount=6 };
        root.RowStyles.Add(new RowStyle(SizeType.Absolute,78)); root.RowStyles.Add(new RowStyle(SizeType.Percent,100));
        root.RowStyles.Add(new RowStyle(SizeType.Absolute,54)); root.RowStyles.Add(new RowStyle(SizeType.Absolute,56));
        root.RowStyles.Add(new RowStyle(SizeType.Absolute,24)); root.RowStyles.Add(new RowStyle(SizeType.Absolute,50));
        Controls.Add(root);
        var top = new Panel { Dock = DockStyle.Fill };
        heading.SetBounds(0,0,780,35); heading.Font = new Font("Segoe UI",20F,FontStyle.Bold);
        intro.SetBounds(0,42,850,28);
        language.DropDownStyle=ComboBoxStyle.DropDownList; language.Items.AddRange(new object[]{"Кыргызча","Русский"}); language.Width=145;
        language.Anchor=AnchorStyles.Top | AnchorStyles.Right;
        top.Controls.AddRange(new Control[]{heading, intro, language});
        // The language box is placed by hand on each resize so it stays 4 pixels below the top and
        // flush with the right edge of the header.
        top.Resize += delegate { language.Location=new Point(top.Width-language.Width,4); };
        language.SelectedIndexChanged += delegate { SetLanguage(language.SelectedIndex); };
        root.Controls.Add(top,0,0);
        var grid = new TableLayoutPanel { Dock=DockStyle.Fill, ColumnCount=2, RowCount=2, Margin=new Padding(0) };
        for(int i=0;i<2;i++){grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,50));grid.RowStyles.Add(new RowStyle(SizeType.Percent,50));}
        root.Controls.Add(grid,0,1);
        for(int n=0;n<4;n++){
            // index holds a copy of n because a C# for-loop variable is shared across iterations;
            // without the copy every click handler would see n as 4. The loaded image is copied
            // into a new Bitmap because GDI+ needs the source stream kept open while an Image made
            // by FromStream is in use, and here the stream is disposed at once.
            int index=n; using(var s=Program.Resource(Program.Ids[n]+".png")){ using(var source=Image.FromStream(s)){ images[n]=new Bitmap(source); } }
            cards[n]=new Panel{Dock=DockStyle.Fill,Padding=new Padding(10),Margin=new Padding(5),BackColor=Color.White};
            var layout=new TableLayoutPanel{Dock=DockStyle.Fill,RowCount=3,ColumnCount=1,Margin=new Padding(0)};
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute,34));layout.RowStyles.Add(new RowStyle(SizeType.Percent,100));layout.RowStyles.Add(new RowStyle(SizeType.Absolute,47));
            // AutoCheck is off so a radio never changes its own state; only SelectVariant sets
            // Checked, which keeps exactly one radio checked.
            radios[n]=new RadioButton{Dock=DockStyle.Fill,AutoCheck=false,Font=new Font("Segoe UI",12F,FontStyle.Bold),Cursor=Cursors.Hand,TabIndex=n};
            radios[n].Click += delegate { SelectVariant(index); };
            pictures[n]=new PictureBox{Dock=DockStyle.Fill,Image=images[n],SizeMode=PictureBoxSizeMode.Zoom,Cursor=Cursors.Hand};
            pictures[n].Click += delegate { SelectVariant(index); };
            pictures[n].DoubleClick += delegate { ShowImage(index); };
            desc[n]=new Label{Dock=DockStyle.Fill,ForeColor=Color.FromArgb(62,73,88),Padding=new Padding(0,5,0,0),Cursor=Cursors.Hand};
            desc[n].Click += delegate { SelectVariant(index); };
            layout.Controls.Add(radios[n],0,0);layout.Controls.Add(pictures[n],0,1);layout.Controls.Add(desc[n],0,2);
            cards[n].Controls.Add(layout);
            cards[n].Click += delegate { SelectVariant(index); };
            // The selected card gets a 3-pixel blue border and the others a 1-pixel grey one;
            // drawing at (1,1) with width minus 3 keeps the thicker pen inside the panel.
            cards[n].Paint += delegate(object s, PaintEventArgs e) { using(var p=new Pen(selected==index?Color.FromArgb(29,150,213):Color.FromArgb(215,223,231), selected==index?3F:1F)) e.Graphics.DrawRectangle(p,1,1,cards[index].Width-3,cards[index].Height-3); };
            // n%2 gives the column and n/2 the row, so cards 0 and 1 fill the top row and card 3
            // lands at column 1, row 1.
            grid.Controls.Add(cards[n],n%2,n/2);
        }
        note.Dock=DockStyle.Fill; note.Padding=new Padding(5,7,0,0); note.ForeColor=Color.FromArgb(57,77,100); root.Controls.Add(note,0,2);
        status.Dock=DockStyle.Fill; status.Padding=new Padding(5,0,0,0); status.AutoEllipsis=true; root.Controls.Add(status,0,3);
        copyright.Dock=DockStyle.Fill; copyright.Padding=new Padding(5,0,0,0); copyright.Font=new Font("Segoe UI",9F); root.Controls.Add(copyright,0,4);
        var bottom=new Panel{Dock=DockStyle.Fill}; progress.SetBounds(5,15,330,12); progress.Visible=false; install.Size=new Size(235,44); close.Size=new Size(150,44);
        install.Anchor=AnchorStyles.Top | AnchorStyles.Right; close.Anchor=AnchorStyles.Top | AnchorStyles.Right;
        install.BackColor=Color.FromArgb(0,117,188); install.ForeColor=Color.White; install.FlatStyle=FlatStyle.Flat; install.FlatAppearance.BorderSize=0;
        close.FlatStyle=FlatStyle.Flat; close.FlatAppearance.BorderColor=Color.LightGray;
        bottom.Controls.AddRange(new Control[]{progress,install,close});
        // Install sits flush with the right edge (width 235), and Close starts 400 pixels from the
        // right, so its 150 pixels leave a 15-pixel gap before Install.
        bottom.Resize += delegate { install.Location=new Point(bottom.Width-235,0); close.Location=new Point(bottom.Width-400,0); };
        install.Click += async delegate { await StartInstall(); };
        close.Click += delegate { Close(); };
        // Cancelling the close while busy keeps the window open until the elevated process exits
        // and the finally block clears the flag.
        FormClosing += delegate(object s, FormClosingEventArgs e) { if(busy) e.Cancel = true; };
        root.Controls.Add(bottom,0,5);
        // Setting SelectedIndex raises SelectedIndexChanged, which runs SetLanguage(0) and fills
        // in all the text before the first card is selected.
        language.SelectedIndex=0; SelectVariant(0);
    }
    /// <summary>
    /// Any value other than 1 falls back to Kyrgyz, so an index of -1 from an empty combo selection
    /// gives lang 0.
    /// </summary>
    internal void SetLanguage(int value) { lang=value==1?1:0; heading.Text=T("Кыргызча клавиатура","Кыргызская клавиатура"); intro.Text=T("Төрт варианттын бирин тандаңыз. Сүрөттү чоңойтуу үчүн эки жолу басыңыз.","Выберите один из четырёх вариантов. Двойной щелчок по рисунку — увеличить.");
        for(int i=0;i<4;i++){ radios[i].Text=(i+1)+". "+(lang==0?titlesKy[i]:titlesRu[i]); desc[i].Text=lang==0?descKy[i]:descRu[i]; }
        install.Text=T("Тандалганын орнотуу","Установить выбранную"); close.Text=T("Жабуу","Закрыть"); UpdateNote();
        copyright.Text=T("© Үлгү уюму","© Организация «Образец»");
        // While installing, the progress message in status is kept; Install is enabled only when
        // Program.Supported is true and nothing is running.
        if(!busy) status.Text=Program.Supported?T("Орнотуу үчүн администратордун уруксаты талап кылынат.","Для установки потребуется разрешение администратора."):T("Бул версия Windows x86 жана x64 үчүн. ARM64 колдоого алынбайт.","Эта версия предназначена для Windows x86 и x64. ARM64 не поддерживается."); install.Enabled=Program.Supported && !busy; }
    /// <summary>
    /// Requests are ignored while busy, and all four cards are invalidated so the old and the new
    /// selection both repaint their borders.
    /// </summary>
    internal void SelectVariant(int index) { if(busy) return; selected=index; for(int i=0;i<4;i++){ radios[i].Checked=i==index; cards[i].Invalidate(); } UpdateNote(); }
    /// <summary>
    /// Card index 3 gets its own compatibility note; the other three share the general note.
    /// </summary>
    void UpdateNote() { note.Text=selected==3?T("Бул вариант ө, ү, ң үчүн өзүнчө баскычтары бар клавиатурага арналган. Түзмөктө текшерүү керек.","Для клавиатуры с отдельными кнопками ө, ү, ң. Совместимость нужно проверить на устройстве."):T("Ачык көк түс ө, ү, ң тамгаларын көрсөтөт. Тандалган вариант гана орнотулат.","Голубым выделены ө, ү, ң. Будет установлен только выбранный вариант."); }
    /// <summary>
    /// Returns true only when exactly one radio is checked, that radio is the one at selected, and
    /// every card has a picture and a non-empty description.
    /// </summary>
    internal bool ValidSelection() { int count=0; for(int i=0;i<4;i++){ if(radios[i].Checked) count++; if(images[i]==null||string.IsNullOrEmpty(desc[i].Text)) return false; } return count==1 && radios[selected].Checked; }
    /// <summary>
    /// The modal dialog shows the same shared image at 1100 by 440, and Zoom keeps its aspect
    /// ratio.
    /// </summary>
    void ShowImage(int index) { using(var dialog=new Form{Text=radios[index].Text,StartPosition=FormStartPosition.CenterParent,ClientSize=new Size(1100,440),BackColor=Color.White}) { dialog.Controls.Add(new PictureBox{Dock=DockStyle.Fill,Image=images[index],SizeMode=PictureBoxSizeMode.Zoom}); dialog.ShowDialog(this); } }
    /// <summary>
    /// The choice is copied and busy is set before the first await, so the result message names the
    /// variant that was actually launched.
    /// </summary>
    async Task StartInstall() { if(busy || !Program.Supported) return; int choice=selected; busy=true; install.Enabled=close.Enabled=language.Enabled=false; foreach(var c in cards) c.Enabled=false;
        progress.Style=ProgressBarStyle.Marquee; progress.Visible=true; status.ForeColor=Color.FromArgb(35,51,72); status.Text=T("Орнотуу жүрүп жатат. Windows уруксат сураса, ырастаңыз…","Выполняется установка. Подтвердите запрос Windows, если он появится…");
        // Task.Run keeps the UI responsive while WaitForExit blocks; UseShellExecute with the
        // runas verb asks Windows for elevation. If the user declines, Win32Exception arrives with
        // native code 1223 (cancelled) and is shown as a cancellation; the finally block
        // re-enables every control whatever the outcome.
        try { int code=await Task.Run(delegate { var start=new ProcessStartInfo(Application.ExecutablePath,"--install "+choice){UseShellExecute=true,Verb="runas"}; using(var process=Process.Start(start)){ process.WaitForExit(); return process.ExitCode; } });
          // Program.Success judges the exit code, and the installed name is looked up by the saved
          // choice, not by the current selection.
          if(Program.Success(code)) { status.ForeColor=Color.FromArgb(22,110,67); status.Text=T("Орнотулду: ","Установлено: ")+Program.Names[choice]+". "+T("Документтериңизди сактап, компьютерди кайра жүктөңүз. Андан кийин Win + Боштук басыңыз.","Сохраните документы и перезагрузите компьютер. Затем выберите раскладку через Win + Пробел."); }
          else { status.ForeColor=Color.Firebrick; status.Text=T("Орнотуу ырасталган жок. Ката коду: ","Установка не подтверждена. Код ошибки: ")+code+". "+T("Журнал: ","Журнал: ")+Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),"KyrgyzKeyboard-…"); } }
        catch(System.ComponentModel.Win32Exception error) { status.ForeColor=Color.Firebrick; status.Text=error.NativeErrorCode==1223?T("Орнотуу жокко чыгарылды. Өзгөртүүлөр киргизилген жок.","Установка отменена. Изменения не внесены."):T("Орнотууну баштоо мүмкүн болбоду: ","Не удалось начать установку: ")+error.Message; }
        catch(Exception error) { status.ForeColor=Color.Firebrick; status.Text=T("Ката: ","Ошибка: ")+error.Message; }
        finally { busy=false; progress.Visible=false; install.Enabled=Program.Supported; close.Enabled=language.Enabled=true; foreach(var c in cards) c.Enabled=true; } }
    /// <summary>
    /// The form owns the four bitmaps, so it disposes them after base.Dispose has disposed the
    /// controls showing them; the null check covers slots left empty if loading stopped partway.
    /// </summary>
    protected override void Dispose(bool disposing) { base.Dispose(disposing); if(disposing) foreach(var image in images) { if(image!=null) image.Dispose(); } }
}
