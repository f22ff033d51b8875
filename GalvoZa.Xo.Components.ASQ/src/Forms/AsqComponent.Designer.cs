namespace GalvoZa.Xo.Components.ASQ.Forms
{
    partial class AsqComponent
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AsqComponent));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("", -1);
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            this.headerLabel = new System.Windows.Forms.Label();
            this.iconBox = new System.Windows.Forms.PictureBox();
            this.enterScoresButton = new System.Windows.Forms.Button();
            this.printQuestionaireButton = new System.Windows.Forms.Button();
            this.grid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.messageBox = new System.Windows.Forms.GroupBox();
            this.messageLabel = new System.Windows.Forms.Label();
            this.printActivitiesButton = new System.Windows.Forms.Button();
            this.updateGestationalAgeButton = new System.Windows.Forms.Button();
            this.enterHistoricalScore = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.iconBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.messageBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // headerLabel
            // 
            this.headerLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.headerLabel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.headerLabel.Location = new System.Drawing.Point(41, 3);
            this.headerLabel.Name = "headerLabel";
            this.headerLabel.Size = new System.Drawing.Size(239, 39);
            this.headerLabel.TabIndex = 7;
            // 
            // iconBox
            // 
            this.iconBox.ErrorImage = null;
            this.iconBox.Image = ((System.Drawing.Image)(resources.GetObject("iconBox.Image")));
            this.iconBox.InitialImage = null;
            this.iconBox.Location = new System.Drawing.Point(3, 3);
            this.iconBox.Name = "iconBox";
            this.iconBox.Size = new System.Drawing.Size(36, 35);
            this.iconBox.TabIndex = 6;
            this.iconBox.TabStop = false;
            this.iconBox.DoubleClick += new System.EventHandler(this.iconBox_DoubleClick);
            // 
            // enterScoresButton
            // 
            this.enterScoresButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.enterScoresButton.Location = new System.Drawing.Point(461, 6);
            this.enterScoresButton.Name = "enterScoresButton";
            this.enterScoresButton.Size = new System.Drawing.Size(91, 36);
            this.enterScoresButton.TabIndex = 11;
            this.enterScoresButton.Text = "Enter Today's Scores";
            this.enterScoresButton.UseVisualStyleBackColor = true;
            this.enterScoresButton.Click += new System.EventHandler(this.enterScoresButton_Click);
            // 
            // printQuestionaireButton
            // 
            this.printQuestionaireButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.printQuestionaireButton.Location = new System.Drawing.Point(364, 6);
            this.printQuestionaireButton.Name = "printQuestionaireButton";
            this.printQuestionaireButton.Size = new System.Drawing.Size(91, 36);
            this.printQuestionaireButton.TabIndex = 12;
            this.printQuestionaireButton.Text = "Print Questionnaire";
            this.printQuestionaireButton.UseVisualStyleBackColor = true;
            this.printQuestionaireButton.Click += new System.EventHandler(this.printQuestionaireButton_Click);
            // 
            // grid
            // 
            this.grid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance1.BackColor = System.Drawing.SystemColors.Window;
            appearance1.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            this.grid.DisplayLayout.Appearance = appearance1;
            appearance2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            ultraGridBand1.Header.Appearance = appearance2;
            this.grid.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.grid.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.grid.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance3.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance3.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance3.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance3.BorderColor = System.Drawing.SystemColors.Window;
            this.grid.DisplayLayout.GroupByBox.Appearance = appearance3;
            appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
            this.grid.DisplayLayout.GroupByBox.BandLabelAppearance = appearance4;
            this.grid.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            appearance5.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance5.BackColor2 = System.Drawing.SystemColors.Control;
            appearance5.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance5.ForeColor = System.Drawing.SystemColors.GrayText;
            this.grid.DisplayLayout.GroupByBox.PromptAppearance = appearance5;
            this.grid.DisplayLayout.MaxColScrollRegions = 1;
            this.grid.DisplayLayout.MaxRowScrollRegions = 1;
            appearance6.BackColor = System.Drawing.SystemColors.Window;
            appearance6.ForeColor = System.Drawing.SystemColors.ControlText;
            this.grid.DisplayLayout.Override.ActiveCellAppearance = appearance6;
            appearance7.BackColor = System.Drawing.SystemColors.Highlight;
            appearance7.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.grid.DisplayLayout.Override.ActiveRowAppearance = appearance7;
            this.grid.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.grid.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance8.BackColor = System.Drawing.SystemColors.Window;
            this.grid.DisplayLayout.Override.CardAreaAppearance = appearance8;
            appearance9.BorderColor = System.Drawing.Color.Silver;
            appearance9.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.grid.DisplayLayout.Override.CellAppearance = appearance9;
            this.grid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
            this.grid.DisplayLayout.Override.CellPadding = 0;
            appearance10.BackColor = System.Drawing.SystemColors.Control;
            appearance10.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance10.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance10.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance10.BorderColor = System.Drawing.SystemColors.Window;
            this.grid.DisplayLayout.Override.GroupByRowAppearance = appearance10;
            appearance11.TextHAlignAsString = "Left";
            this.grid.DisplayLayout.Override.HeaderAppearance = appearance11;
            this.grid.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.grid.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance12.BackColor = System.Drawing.SystemColors.Window;
            appearance12.BorderColor = System.Drawing.Color.Silver;
            this.grid.DisplayLayout.Override.RowAppearance = appearance12;
            this.grid.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            appearance13.BackColor = System.Drawing.SystemColors.ControlLight;
            this.grid.DisplayLayout.Override.TemplateAddRowAppearance = appearance13;
            this.grid.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.grid.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.grid.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.grid.Location = new System.Drawing.Point(3, 109);
            this.grid.Name = "grid";
            this.grid.Size = new System.Drawing.Size(720, 395);
            this.grid.TabIndex = 13;
            // 
            // messageBox
            // 
            this.messageBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.messageBox.Controls.Add(this.messageLabel);
            this.messageBox.Location = new System.Drawing.Point(3, 43);
            this.messageBox.Name = "messageBox";
            this.messageBox.Size = new System.Drawing.Size(720, 60);
            this.messageBox.TabIndex = 16;
            this.messageBox.TabStop = false;
            this.messageBox.Text = "Status";
            // 
            // messageLabel
            // 
            this.messageLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.messageLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.messageLabel.Location = new System.Drawing.Point(9, 16);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(703, 41);
            this.messageLabel.TabIndex = 18;
            // 
            // printActivitiesButton
            // 
            this.printActivitiesButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.printActivitiesButton.Location = new System.Drawing.Point(662, 6);
            this.printActivitiesButton.Name = "printActivitiesButton";
            this.printActivitiesButton.Size = new System.Drawing.Size(61, 36);
            this.printActivitiesButton.TabIndex = 9;
            this.printActivitiesButton.Text = "Print Activities";
            this.printActivitiesButton.UseVisualStyleBackColor = true;
            this.printActivitiesButton.Click += new System.EventHandler(this.printActivitiesButton_Click);
            // 
            // updateGestationalAgeButton
            // 
            this.updateGestationalAgeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.updateGestationalAgeButton.Location = new System.Drawing.Point(286, 6);
            this.updateGestationalAgeButton.Name = "updateGestationalAgeButton";
            this.updateGestationalAgeButton.Size = new System.Drawing.Size(72, 36);
            this.updateGestationalAgeButton.TabIndex = 17;
            this.updateGestationalAgeButton.Text = "Gestational \r\nAge ...";
            this.updateGestationalAgeButton.UseVisualStyleBackColor = true;
            this.updateGestationalAgeButton.Click += new System.EventHandler(this.updateGestationalAgeButton_Click);
            // 
            // enterHistoricalScore
            // 
            this.enterHistoricalScore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.enterHistoricalScore.Location = new System.Drawing.Point(558, 6);
            this.enterHistoricalScore.Name = "enterHistoricalScore";
            this.enterHistoricalScore.Size = new System.Drawing.Size(98, 36);
            this.enterHistoricalScore.TabIndex = 18;
            this.enterHistoricalScore.Text = "Enter Historical Scores";
            this.enterHistoricalScore.UseVisualStyleBackColor = true;
            this.enterHistoricalScore.Click += new System.EventHandler(this.enterHistoricalScore_Click);
            // 
            // AsqComponent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.enterHistoricalScore);
            this.Controls.Add(this.updateGestationalAgeButton);
            this.Controls.Add(this.messageBox);
            this.Controls.Add(this.grid);
            this.Controls.Add(this.printQuestionaireButton);
            this.Controls.Add(this.enterScoresButton);
            this.Controls.Add(this.printActivitiesButton);
            this.Controls.Add(this.headerLabel);
            this.Controls.Add(this.iconBox);
            this.Name = "AsqComponent";
            this.Size = new System.Drawing.Size(726, 509);
            this.Load += new System.EventHandler(this.AsqComponent_Load);
            this.VisibleChanged += new System.EventHandler(this.AsqComponent_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.iconBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.messageBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label headerLabel;
        private System.Windows.Forms.PictureBox iconBox;
        private System.Windows.Forms.Button enterScoresButton;
        private System.Windows.Forms.Button printQuestionaireButton;
        private Infragistics.Win.UltraWinGrid.UltraGrid grid;
        private System.Windows.Forms.GroupBox messageBox;
        private System.Windows.Forms.Label messageLabel;
        private System.Windows.Forms.Button printActivitiesButton;
        private System.Windows.Forms.Button updateGestationalAgeButton;
        private System.Windows.Forms.Button enterHistoricalScore;
    }
}
