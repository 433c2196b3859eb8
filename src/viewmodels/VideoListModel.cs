/*
 * Holds two video models. VideoListModel is a list screen whose constructor supplies an empty
 * Video and an empty list. addvideoModel is the input for adding one video: text fields, access
 * settings, file stream and names, and nullable owner ids.
 */
using System;
using System.Collections.Generic;
using System.Web;

using fentera.entity;

namespace fentera.viewmodels
{
    public class VideoListModel : BaseViewModel
    {
        public VideoListModel()
        {
            this.video = new Video();
            this.videos = new List<Video>();
        }

        public Video video { get; set; }

        public List<Video> videos { get; set; }

    }

    public class addvideoModel
    {
        public addvideoModel()
        {
            // Matches the int default, so a fresh instance always starts with id 0.
            this.id = 0;
        }

        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int nevelId { get; set; }

        public int accessLevel { get; set; }
        public string accessClasses { get; set; }
        /// <summary>
        /// The stream is only held here. Nothing in this class reads, rewinds or disposes it.
        /// </summary>
        public System.IO.Stream videoFile { get; set; }
        public string videoName { get; set; }
        public string thumbnail { get; set; }
        public string thumbnailName { get; set; }

        public string duration { get; set; }
        public Nullable<long> userId { get; set; }
        public Nullable<long> professorId { get; set; }

        public Nullable<long> dominioId { get; set; }

    }
}
