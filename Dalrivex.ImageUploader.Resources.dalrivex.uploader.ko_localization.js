/* Placeholder for the uploader client localization script (ko). */
