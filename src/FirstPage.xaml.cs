/*
 * Lets a user file a complaint by picking a category, then a subcategory, and entering a
 * description. Categories load from the database when the page is built. Choosing a category
 * queries its subcategories. Submitting maps both picker selections back to ids and passes them
 * with the description to a stored procedure. The two dictionaries map ids to names and are the
 * only link between picker entries and database ids.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace MauiApp1
{
    public partial class FirstPage : ContentPage
    {
        private const string connectionString = "Data Source=db-server.example\\SQLEXPRESS;Initial Catalog=Duplex;Persist Security Info=False;Integrated Security=True";

        /// <summary>
        /// Keyed by CategoryID and filled by LoadCategories. Ids are found by searching for a
        /// matching name, so if two categories share a name, the first matching entry's id is used.
        /// </summary>
        private Dictionary<int, string> categories = new Dictionary<int, string>();
        /// <summary>
        /// Holds only the subcategories of the current category; it is cleared and refilled on each
        /// category change.
        /// </summary>
        private Dictionary<int, string> subCategories = new Dictionary<int, string>();

        public FirstPage()
        {
            InitializeComponent();
            // LoadCategories is async void and is not awaited, so the constructor returns before
            // any rows arrive; the picker fills in as rows are read.
            LoadCategories();
        }

        private async void LoadCategories()
        {
            try
            {
                using var con = new SqlConnection(connectionString);
                await con.OpenAsync();

                SqlCommand cmd = new SqlCommand("SELECT CategoryID, CategoryName FROM Categories", con);
                SqlDataReader reader = await cmd.ExecuteReaderAsync();

                while (await reader.ReadAsync())
                {
                    int id = reader.GetInt32(0);
                    string name = reader.GetString(1);
                    // Assigning through the indexer overwrites a repeated id instead of throwing.
                    categories[id] = name;
                    categoryPicker.Items.Add(name);
                }
            }
            catch (Exception ex)
            {
                // A failure while opening or reading shows the exception message and leaves any
                // rows already added in the picker.
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        private void OnCategorySelected(object sender, EventArgs e)
        {
            // Clearing first means that a deselection (index -1) or an unmatched name leaves the
            // subcategory picker empty.
            subCategoryPicker.Items.Clear(); // Clear previous sub-categories
            subCategories.Clear();

            int selectedIndex = categoryPicker.SelectedIndex;
            if (selectedIndex == -1) return;

            // -1 means not found. The loop compares the selected text with each stored name;
            // selecting "Plumbing" yields the key stored with that name.
            int categoryId = -1;
            foreach (var item in categories)
            {
                if (item.Value == categoryPicker.Items[selectedIndex])
                {
                    categoryId = item.Key;
                    break;
                }
            }

            if (categoryId == -1) return;

            using var con = new SqlConnection(connectionString);
            con.Open();

            SqlCommand cmd = new SqlCommand("SELECT SubCategoryID, SubCategoryName FROM SubCategories WHERE CategoryID = @CategoryID", con);
            // The id is passed as a parameter rather than written into the SQL text.
            cmd.Parameters.AddWithValue("@CategoryID", categoryId);

            SqlDataReader reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                int id = reader.GetInt32(0);
                string name = reader.GetString(1);
                subCategories[id] = name;
                subCategoryPicker.Items.Add(name);
            }
        }

        private void OnSubmitComplaint(object sender, EventArgs e)
        {
            // Both pickers need a selection before anything is sent.
            if (categoryPicker.SelectedIndex == -1 || subCategoryPicker.SelectedIndex == -1)
            {
                DisplayAlert("Error", "Please select both category and sub-category.", "OK");
                return;
            }

            // Get selected category and sub-category IDs
            int selectedCategoryId = -1;
            int selectedSubCategoryId = -1;

            foreach (var item in categories)
            {
                // This is the same name-to-id search as in OnCategorySelected; if no name matches,
                // -1 is what gets sent to the procedure.
                if (item.Value == categoryPicker.Items[categoryPicker.SelectedIndex])
                {
                    selectedCategoryId = item.Key;
                    break;
                }
            }

            foreach (var item in subCategories)
            {
                if (item.Value == subCategoryPicker.Items[subCategoryPicker.SelectedIndex])
                {
                    selectedSubCategoryId = item.Key;
                    break;
                }
            }

            // Get complaint details
            string description = descriptionEditor.Text;

            // Insert the complaint into the database using the stored procedure
            using (var con = new SqlConnection(connectionString))
            {
                con.Open();

                SqlCommand cmd = new SqlCommand("sp_InsertComplaint", con)
                {
                    CommandType = System.Data.CommandType.StoredProcedure
                };

                cmd.Parameters.AddWithValue("@CategoryID", selectedCategoryId);
                cmd.Parameters.AddWithValue("@SubCategoryID", selectedSubCategoryId);
                cmd.Parameters.AddWithValue("@Description", description);

                // An exception here leaves the handler, so the success alert and the input reset
                // below run only if the procedure call returns.
                cmd.ExecuteNonQuery();
            }

            DisplayAlert("Success", "Complaint submitted successfully!", "OK");

            // Clear the inputs after submitting
            categoryPicker.SelectedIndex = -1;
            // The subcategory dictionary is not cleared here; it is refilled on the next category
            // selection.
            subCategoryPicker.Items.Clear();
            descriptionEditor.Text = string.Empty;
        }

    }
}
